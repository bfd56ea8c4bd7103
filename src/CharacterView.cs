/*
 * Turns a character's velocity and state into presentation. RefreshMovement decides from a
 * velocity whether the character is moving and which way it faces, and those setters drive
 * Animator bools and the sign of the horizontal scale. While moving, Update plays footstep clips
 * in rotation, and BumpedWall plays a wall clip. Sounds and flips are each throttled by Time.time
 * since they last happened.
 */
using UnityEngine;

public class CharacterView : MonoBehaviour {
	[Tooltip("We use this Animator to control our view.")]
	[SerializeField] protected Animator animator;

	[Tooltip("The main sprite renderer for the Knight.")]
	[SerializeField] protected SpriteRenderer mainSpriteRenderer;
	[Tooltip("If we are moving at a speed slower than this threshold, we've stopped.")]
	[SerializeField] protected float walkingSpeedThreshold     = 0.1f;
	[Tooltip("We're not allowing to flip our facing more often than this. Prevents spazzing out.")]
	[SerializeField] protected float minimumDurationBetweenFlips = 0.3f;
	[Tooltip("Set this bool in our Animator to set whether or not we're moving.")]
	[SerializeField] protected string animatorBoolMoving        = "moving";
	[Tooltip("Set this bool in our Animator to set whether or not we're dead.")]
	[SerializeField] protected string animatorBoolDead        = "dead";
	[Tooltip("Play these sounds as we walk.")]
	[SerializeField] protected AudioClip[] footstepSounds;
	[Tooltip("Wait this long between playing footstep sounds.")]
	[SerializeField] protected float timeBetweenFootstepSounds = 0.4f;
	[Tooltip("Use this audio source for footstep sounds.")]
	[SerializeField] protected AudioSource footstepAudioSource;
	[Tooltip("Play these sounds when hitting a solid wall.")]
	[SerializeField] protected AudioClip[] wallBumpSounds;
	[Tooltip("Wait this long between playing wall bump sounds.")]
	[SerializeField] protected float timeBetweenWallBumpSounds = 0.1f;
	
	
	// State
	protected float  lastFlippedTime;
	
	// Footstep sounds
	protected float  lastFootstepSoundTime;
	protected int    lastPlayedFootstepSoundIndex;
	
	protected float  lastWallBumpSoundTime;
	
	protected AudioSource audioSource;
	
	public virtual void Awake() {
		audioSource = GetComponent<AudioSource>();
	}
	
	public virtual void RefreshMovement(Vector2 velocity) {
		// Compares squared lengths to avoid a square root; velocity (0.06, 0.08) has squared
		// length 0.01, equal to 0.1 squared, so it counts as moving.
		var moving = velocity.sqrMagnitude >= (walkingSpeedThreshold * walkingSpeedThreshold);

		IsMoving = moving;
		
		// Facing changes only while moving, so a stopped character keeps its last facing; an x of
		// exactly 0 counts as right.
		if (moving) {
			IsFacingRight = velocity.x >= 0;
		}
	}

	protected bool _isMoving;
	public virtual bool IsMoving {
		get {
			return _isMoving;
		}
		set {
			_isMoving =  value;
			animator.SetBool(animatorBoolMoving, value);
		}
	}

	public virtual void Update() {
		if (IsMoving) {
			// Runs every moving frame, and PlayFootstepSound's own timer limits how often a clip
			// plays.
			PlayFootstepSound();
		}
	}
	
	public virtual bool IsFacingRight {
		set {
			if (Time.time - lastFlippedTime >= minimumDurationBetweenFlips) {
				var scale = transform.localScale;
				// Abs keeps the configured size and sets only the sign, so flipping to the current
				// side changes nothing.
				scale.x = Mathf.Abs(scale.x) * (value ? 1 : -1);
				transform.localScale = scale;

				lastFlippedTime = Time.time;
			}
		}
	}
	
	public void PlayFootstepSound() {
		if (Time.time - lastFootstepSoundTime < timeBetweenFootstepSounds || footstepSounds.Length == 0) {
			return;
		}

		lastFootstepSoundTime		 = Time.time;
		// this makes sure the next index is 0 if at the end of the array
		lastPlayedFootstepSoundIndex = (lastPlayedFootstepSoundIndex + 1) % footstepSounds.Length;
		
		Sounds.Play(footstepSounds[lastPlayedFootstepSoundIndex], footstepAudioSource);
	}
	
	public void BumpedWall() {
		if (Time.time - lastWallBumpSoundTime < timeBetweenWallBumpSounds) {
			return;
		}
		
		Sounds.Play(wallBumpSounds);
		// Calls within timeBetweenWallBumpSounds of this one are ignored.
		lastWallBumpSoundTime = Time.time;
	}

	protected bool _isDead;
	public virtual bool IsDead {
		get {
			return _isDead;
		}
		set {
			_isDead = value;
			animator.SetBool(animatorBoolDead, value);
		}
	}
}
