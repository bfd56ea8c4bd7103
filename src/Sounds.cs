using UnityEngine;

/// <summary>
/// Every sound of the game plays through here. Nothing plays for a null or empty array, or a null
/// clip, so emotes with text and no audio stay silent.
/// </summary>
public static class Sounds
{
    /// <summary>
    /// Plays the sounds that have no AudioSource of their own, kept across scene loads.
    /// </summary>
    private static AudioSource sharedSource;

    public static void Play(AudioClip[] clips)
    {
        Play(clips, null);
    }

    /// <summary>
    /// Plays one of the clips, picked at random.
    /// </summary>
    public static void Play(AudioClip[] clips, AudioSource source)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }

        Play(clips[Random.Range(0, clips.Length)], source);
    }

    public static void Play(AudioClip clip, AudioSource source)
    {
        if (clip == null)
        {
            return;
        }

        if (source == null)
        {
            if (sharedSource == null)
            {
                GameObject soundsObject = new GameObject("Sounds");
                Object.DontDestroyOnLoad(soundsObject);
                sharedSource = soundsObject.AddComponent<AudioSource>();
            }
            source = sharedSource;
        }

        source.PlayOneShot(clip);
    }
}
