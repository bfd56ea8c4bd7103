/*
 * Plays a clip from a list at random intervals, using Unity's Invoke timer instead of Update.
 * BeginPlayingSounds sets the flag and schedules one PlaySound call. Each PlaySound call plays a
 * clip and schedules the next, so the calls form a single chain that keeps renewing itself. Awake
 * caches the AudioSource on the same object and can flatten the object's z to 0.
 */
using UnityEngine;

public class AmbientAudioPlayer : MonoBehaviour
{
    public bool IsPlayingSounds { get; protected set; }
    
    [Tooltip("We'll play these sounds.")]
    [SerializeField]
    protected AudioClip[] sounds;
    
    [Tooltip("At minimum it will be this long between sounds.")]
    [SerializeField]
    protected float minimumTimeBetweenSounds = 1;

    [Tooltip("At maximum it will be this long between sounds.")]
    [SerializeField]
    protected float maximumTimeBetweenSounds = 1;

    [Tooltip("If true, we'll start playing sounds automatically on start.")]
    [SerializeField]
    protected bool beginOnStart = true;

    [Tooltip("If true, we'll set our Z to be 0 at awake.")]
    [SerializeField]
    protected bool forceZeroZ = true;

    protected AudioSource audioSource;

	public void Awake ()
    {
        audioSource = GetComponent<AudioSource>();

        if(forceZeroZ)
        {
            Vector3 pos = transform.position;
            pos.z = 0;
            transform.position = pos;
        }
    }
    
    public void Start ()
    {
        if(beginOnStart)
        {
            BeginPlayingSounds();
        }
    }

    public void BeginPlayingSounds()
    {
        // Without this guard, a second call would start a parallel chain and double the rate of
        // sounds.
        if(IsPlayingSounds)
        {
            return;
        }

        IsPlayingSounds = true;

        ScheduleNextSound();
    }

    public void StopPlayingSounds()
    {
        // Drops the pending Invoke, so a BeginPlayingSounds before it was due starts the only chain.
        IsPlayingSounds = false;
        CancelInvoke("PlaySound");
    }

    public void PlaySound()
    {
        // A PlaySound that fires after StopPlayingSounds ends the chain here instead of scheduling
        // another call.
        if(!IsPlayingSounds)
        {
            return;
        }

        Sounds.Play(sounds, audioSource);

        ScheduleNextSound();
    }

    protected void ScheduleNextSound()
    {
        // Random.Range with float arguments can return either end, so with the defaults of 1 and 1
        // every gap is exactly one second.
        Invoke("PlaySound", Random.Range(minimumTimeBetweenSounds, maximumTimeBetweenSounds));
    }
}
