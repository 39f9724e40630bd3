/// <summary>
/// Which setting a SwitchImage shows: music or sound effects.
/// </summary>
public enum ESprite
{
	SOUND_MUSIC = 0,
	SOUND_SFX
}
