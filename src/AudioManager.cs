/*
 * Plays all game audio from one object that survives scene loads. Short effects go through the
 * effects source as one-shots, so they can overlap, while background tracks replace the music
 * source's clip and loop. Callers reach it through SharedInstance, which is set in Awake, so it is
 * null until the first instance has woken.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	//-----------------------------------------------------------------------------------
	[SerializeField]
	private AudioSource musicSource;
	[SerializeField]
	private AudioSource sfxSource;
	
	[SerializeField]
	private AudioClip buttonClip;
	
	[SerializeField]
	private AudioClip levelButtonClip;
	
	[SerializeField]
	private AudioClip gameOverClip;
	
	[SerializeField]
	private AudioClip gameCompleteClip;

	[SerializeField]
	private AudioClip menuBGClip;
	
	[SerializeField]
	private AudioClip gamePlayBGClip;

	//===================================================================================
	private static AudioManager _instance;

	public static AudioManager SharedInstance
	{
		get
		{
			return _instance;
		}
	}

	//===================================================================================
	void Awake()
	{
		// The first instance claims the static slot and persists. Any copy created later, such as
		// when the starting scene is loaded again, destroys itself, so only one pair of sources
		// ever plays.
		if (_instance == null) 
		{
			_instance = this;
            DontDestroyOnLoad(gameObject);
		}
		else 
		{
			DestroyImmediate(gameObject);
		}
	}
	
	//===================================================================================
	public void PlayButtonClickedSound() 
	{
		sfxSource.PlayOneShot(buttonClip);
	}

	public void PlayLevelButtonSound()
	{
		sfxSource.PlayOneShot(levelButtonClip);
	}

	public void PlayGameOverSound()
	{
		sfxSource.PlayOneShot(gameOverClip);
	}

	public void PlayGameCompleteSound()
	{
		sfxSource.PlayOneShot(gameCompleteClip);
	}
	
	public void PlayMenuBGSound()
	{
		// Swapping the clip and calling Play starts the track from its beginning, even when the
		// same clip was already playing.
		musicSource.clip = menuBGClip;
		musicSource.loop = true;
		musicSource.Play();
	}

	public void PlayGamePlayBGSound()
	{
		musicSource.clip = gamePlayBGClip;
		musicSource.loop = true;
		musicSource.Play();
	}

	public void PauseBGMusic()
	{
		musicSource.Pause();
	}

	public void StopBGMusic()
	{
		musicSource.Stop();
	}
}
