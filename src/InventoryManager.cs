/*
 * Saves the flag that marks every gun unlocked in PlayerPrefsPlus.
 */
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
	public void UnlockAllGuns ()
	{
		PlayerPrefsPlus.Instance.SetBool (EKeys.KEY_ALL_GUNS_UNLOCKED.ToString (), true);
	}
}
