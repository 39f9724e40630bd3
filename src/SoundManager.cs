/*
 * Drives two AudioSources: music started and stopped on request, and sound effects picked from
 * sfxClips by EGameSfx index.
 */
using UnityEngine;

/// <summary>
/// Plays the game's music and its sound effects; sfxClips is ordered as EGameSfx.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance { get; private set; }

	[SerializeField] private AudioSource musicSource;
	[SerializeField] private AudioSource sfxSource;
	[SerializeField] private AudioClip[] sfxClips;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		if (musicSource == null) {
			Debug.Log ("Music Source is NULL");
		}
		if (sfxSource == null) {
			Debug.Log ("Sfx Source is NULL");
		}
		if (sfxClips.Length <= 0) {
			Debug.Log ("Clips are NULL");
		}
	}

	public void PlaySfxSound (EGameSfx _sfx, float _volume)
	{
		// Swaps the sfx source's clip, cutting off one already playing; PlaySfxOneShot overlays
		// instead.
		sfxSource.clip = sfxClips [(int)_sfx];
		sfxSource.volume = _volume;
		sfxSource.Play ();
	}

	public void PlaySfxOneShot (EGameSfx _sfx, float _volume)
	{
		sfxSource.PlayOneShot (sfxClips [(int)_sfx], _volume);
	}

	public void PlayMusic ()
	{
		// Skipped while music runs, so a repeat call such as StartGameMusic does not restart the
		// track.
		if (!musicSource.isPlaying) {
			musicSource.Play ();
		}
	}

	public void StopMusic ()
	{
		musicSource.Stop ();
	}
}
