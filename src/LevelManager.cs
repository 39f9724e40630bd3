using UnityEngine;

/// <summary>
/// Holds the mission slots, three at most as the map shows, across scene loads.
/// </summary>
public class LevelManager : MonoBehaviour
{
	private LevelBase[] levelInfo = { new LevelBase (), new LevelBase (), new LevelBase () };

	/// <summary>
	/// Counts the active slots among the first _count.
	/// </summary>
	public int GetActiveMissions (int _count)
	{
		int _val = 0;
		for (int i = 0; i < _count; i++) {
			if (levelInfo [i].isActive) {
				_val++;
			}
		}
		return _val;
	}

	public LevelBase GetLevelInfoByIndex (int _index)
	{
		return levelInfo [_index];
	}

	public LevelBase[] GetAllLevelInfo ()
	{
		return levelInfo;
	}

	/// <summary>
	/// The active mission on that scene, or null.
	/// </summary>
	public LevelBase GetLevelInfo (int _sceneId)
	{
		for (int i = 0; i < levelInfo.Length; i++) {
			if (levelInfo [i].isActive && (int)levelInfo [i].sceneId == _sceneId) {
				return levelInfo [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Marks the active mission on that scene as playing; false when there is none.
	/// </summary>
	public bool SetLevelToPlay (int _sceneId)
	{
		LevelBase _levelBase = GetLevelInfo (_sceneId);
		if (_levelBase == null) {
			return false;
		}
		_levelBase.isPlaying = true;
		return true;
	}

	public void ResetAll ()
	{
		for (int i = 0; i < levelInfo.Length; i++) {
			levelInfo [i].Reset ();
		}
	}
}
