/*
 * Keeps a single persistent music player that crossfades between clips. Play and Stop set fadingIn
 * or fadingOut with a length. Update advances the elapsed time and scales the volume each frame.
 * When a fade-out ends, FinishedFadingOut starts any queued swapToClip with a fade-in of the same
 * length. Every volume is multiplied by the music volume percentage stored in PlayerPrefs.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
	public const string MUSIC_VOLUME_PERCENT_KEY = "musicVolume";

	public float globalCrossFadeTime = 0.5f;

	protected float currentCrossFadeLength;
	protected float currentCrossFadeTime;
	protected bool fadingOut;
	protected bool fadingIn;
	protected AudioClip swapToClip;
	protected AudioSource audioSource;

	protected static MusicController instance;
	public static MusicController Instance { get { return instance; } }
	
	public void Awake ()
	{
		if (instance != null && instance != this)
		{
			// A second instance, such as one loaded with a later scene, removes itself so the
			// first keeps playing.
			DestroyImmediate(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
		audioSource = GetComponent<AudioSource>();
		// Music is okay to be 2D for now.
		audioSource.dopplerLevel = 0f;
		audioSource.spatialBlend = 0f;
	}
	
	public void Play (AudioClip music)
	{
		Play(music, globalCrossFadeTime);
	}

	public void Play (AudioClip music, float crossFadeTime)
	{		
		// A new request replaces any clip still queued by an earlier crossfade.
		swapToClip = null;
		audioSource.loop = true;
		
		RefreshVolume();
		
		// is the music playing over itself? 
		if (audioSource.isPlaying && audioSource.clip == music)
		{
			if (fadingOut)
			{
				// currently fading out, so fade back in to full volume
				fadingOut = false;
				fadingIn = true;
				// The remaining fade-out time becomes the fade-in elapsed time, so the volume
				// continues from where it is. With a length of 0.5 and 0.2 elapsed, the volume is
				// 0.6, and the fade-in resumes at 0.3 of 0.5, which is also 0.6.
				currentCrossFadeTime = currentCrossFadeLength - currentCrossFadeTime;
			}

			return;
		}
		
		// With nothing playing, or with no fade time, the new clip starts at once. Otherwise it is
		// queued and the current clip fades out first.
		if (!audioSource.isPlaying || crossFadeTime == 0f)
		{
			audioSource.Stop();
			audioSource.clip = music;
			audioSource.Play();
			FadeIn(crossFadeTime);
			return;
		}
		
		swapToClip = music;
		FadeOut(crossFadeTime);
	}

	public void PlayOnce (AudioClip music)
	{
		PlayOnce(music, globalCrossFadeTime);
	}
	
	public void PlayOnce (AudioClip music, float crossFadeTime)
	{
		Play(music, crossFadeTime);
		// Set after Play, so in the crossfade case the current clip stops looping while it fades.
		// FinishedFadingOut leaves loop as it is, so the queued clip plays once.
		audioSource.loop = false;
	}

	public void Stop ()
	{
		Stop(globalCrossFadeTime);
	}
	
	public void Stop (float fadeOutTime)
	{
		swapToClip = null;
		FadeOut(fadeOutTime);
	}
	
	public void FadeIn (float time)
	{		
		if (time > 0f)
		{		
			// store our important values
			currentCrossFadeLength = time;
			currentCrossFadeTime = 0;
			SetVolume(0f);
			
			// start fading in
			fadingIn = true;
			fadingOut = false;
		}
		else
		{
			SetVolume(1f);
			fadingOut = false;
			fadingIn = false;
		}
	}
	
	public void FadeOut (float time)
	{		
		if (time > 0f)
		{
			// store our important values
			currentCrossFadeLength = time;
			currentCrossFadeTime = 0;
			SetVolume(1f);
			
			// start fading out
			fadingIn = false;
			fadingOut = true;
		}
		else
		{
			currentCrossFadeLength = 0f;
			// A zero or negative time skips the fade. Any queued clip then starts at full volume,
			// because FadeIn receives 0.
			FinishedFadingOut();
		}
	}
	
	public void Update ()
	{
		if (fadingOut)
		{
			currentCrossFadeTime += Time.deltaTime;
			// The volume falls linearly. Halfway through a 0.5 second fade it is 0.5 before the
			// PlayerPrefs scaling.
			SetVolume(Mathf.Clamp(1f - (currentCrossFadeTime / currentCrossFadeLength), 0f, 1f));
					
			if (currentCrossFadeTime >= currentCrossFadeLength)
			{
				FinishedFadingOut();
			}
		}
		else if (fadingIn)
		{
			currentCrossFadeTime += Time.deltaTime;
			SetVolume(Mathf.Clamp(currentCrossFadeTime / currentCrossFadeLength, 0f, 1f));
		
			if (currentCrossFadeTime >= currentCrossFadeLength)
			{
				fadingIn = false;
			}
		}
	}
	
	public void RefreshVolume ()
	{
		SetVolume(1f);
	}
	
	protected void FinishedFadingOut ()
	{
		SetVolume(0);
		fadingOut = false;
		audioSource.Stop();
		
		if (swapToClip != null)
		{
			audioSource.clip = swapToClip;
			swapToClip = null;
			audioSource.Play();
			FadeIn(currentCrossFadeLength);
		}
	}
	
	public void SetVolume (float level)
	{
		// The stored value is a percentage that defaults to 100. For example, level 0.5 with a
		// stored 80 gives a volume of 0.4.
		audioSource.volume = level * PlayerPrefs.GetFloat(MUSIC_VOLUME_PERCENT_KEY, 100f) / 100f;
	}
}
