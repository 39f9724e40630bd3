/// <summary>
/// Whether a FadeInOutImage keeps pulsing its alpha or holds it.
/// </summary>
public enum EFade
{
	FADE_START = 0,
	FADE_STOP
}
