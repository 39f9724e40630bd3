using UnityEngine;

/// <summary>
/// The map's spawn points of one scene.
/// </summary>
public class RootPoint : MonoBehaviour
{
	public SpawnPoint[] spawnPoints;
}
