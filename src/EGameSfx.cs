/// <summary>
/// Sound effect ids; each value indexes SoundManager's sfxClips array.
/// </summary>
public enum EGameSfx
{
	SOUND_SFX_CLICK = 0,
	SOUND_SFX_INAPPBUY
}
