/*
 * Plain serializable record of one mission slot; Reset puts every field back to its default, as a
 * fresh slot.
 */
using UnityEngine;

/// <summary>
/// One mission slot as the map rolls it.
/// </summary>
[System.Serializable]
public class LevelBase
{
	public EScenes sceneId;
	public ELevelMode levelMode;
	public int enemyLevel;
	public int survivalTimer;
	public int spawnCount;
	public bool isBossMode;
	public Vector2 hudPosition;
	public int rewardCoins;
	public int rewardCandy;
	public int rewardXP;
	public bool isPlaying;
	public bool isActive;

	/// <summary>
	/// LevelManager.ResetAll calls this on every slot; isActive false hides the slot from
	/// GetLevelInfo.
	/// </summary>
	public void Reset ()
	{
		sceneId = default (EScenes);
		levelMode = default (ELevelMode);
		enemyLevel = survivalTimer = spawnCount = 0;
		isBossMode = false;
		hudPosition = Vector2.zero;
		rewardCoins = rewardCandy = rewardXP = 0;
		isPlaying = false;
		isActive = false;
	}
}
