/*
 * Steers a knight that walks on his own. It layers obstacle avoidance, repulsion and attraction
 * onto the velocity that the Mover passes through ModifyVelocity, and it zeroes the per-frame step
 * in ModifyFrameDelta while a stopping collider overlaps him. Both hooks return zero once the
 * Destructible is dying. Update feeds the resulting motion and death state to the KnightView, and
 * it triggers Lose. The two circle-overlap queries share one 64-slot buffer, which works because
 * each call reads its results before the next query writes them.
 */
using UnityEngine;

[RequireComponent(typeof(Mover))]
[RequireComponent(typeof(Destructible))]
[RequireComponent(typeof(CircleCollider2D))]
public class KnightController : MoverModifier
{
	[Tooltip("We need a view.")]
	[SerializeField]
	protected KnightView view;
	[Tooltip("If he's this close to an attractor, he'll move towards it.")]
	[SerializeField]
	protected float attractionRadius = 5f;
	[Tooltip("How quickly he turns towards what he's attracted.")]
	[SerializeField]
	protected float attractionSpeed = 1f;
	[Tooltip("He's attracted to everything within this LayerMask.")]
	[SerializeField]
	protected LayerMask attractionLayerMask;
	[Tooltip("If he's this close to a repeller, he'll run away from it.")]
	[SerializeField]
	protected float repulsionRadius = 5;
	[Tooltip("How quickly he turns away from what he's repelled by.")]
	[SerializeField]
	protected float repulsionSpeed = 1f;
	[Tooltip("He's repulsed from everything within this LayerMask.")]
	[SerializeField]
	protected LayerMask repulsionLayerMask;
	[Tooltip("If a raycast to a trarget hits any of this, then he will not be attracted / repelled.")]
	[SerializeField]
	protected LayerMask blockAttractionAndRepulsionThroughLayerMask;
	[Tooltip("Considers 2D colliders in this LayerMask to be something he can't walk through (but he won't avoid it, he'll just stop).")]
	[SerializeField]
	protected LayerMask stoppingLayerMask;
	[Tooltip("Can see this far ahead of him in terms of avoidance.")]
	[SerializeField]
	protected float avoidedRadius = 2f;
	[Tooltip("Looks along this cone of vision in terms of avoidance.")]
	[SerializeField]
	protected float coneOfVisionInDegrees = 60f;
	[Tooltip("Will steer away from 2D colliders in this LayerMask.")]
	[SerializeField]
	protected LayerMask avoidedLayerMask;
	[Tooltip("How quickly we turn away from avoided obstacles.")]
	[SerializeField]
	protected float avoidedSpeed = 3f;
	[Tooltip("The more of these, the more raycasts we do along our cone ahead. More precise, less performant.")]
	[SerializeField]
	protected int raycastCount = 16;
	[Tooltip("Delay before we tell the Game that we've actually won or lost. Logic should be moved elsewhere.")]
	[SerializeField]
	protected float winLoseDelay = 3f;
	protected Mover mover;
	protected Destructible destructible;
	protected CircleCollider2D circleCollider;
	protected bool isStopped;
	/// <summary>
	/// Reused by both ShouldStop and FindClosestTargetInRange. At most 64 overlaps are seen per
	/// query, and any beyond that are ignored.
	/// </summary>
	protected Collider2D[] circleCastResults = new Collider2D[64];
	protected RaycastHit2D[] raycastResults = new RaycastHit2D[64];

	protected bool _isWinning = false;
	protected bool _isLosing = false;

	public virtual void Awake ()
	{
		mover = GetComponent<Mover>();
		destructible = GetComponent<Destructible>();
		circleCollider = GetComponent<CircleCollider2D>();
	}

	public virtual void Start ()
	{
		var levelName = SceneLoader.GetLoadedSceneName();
		// A scene named "Level0" yields "0", so the intro emotes play only in that scene.
		var levelNumber = levelName.Substring("Level".Length);
		if (levelNumber == "0")
		{
			view.PlayIntroEmotes();
		}
	}

	public virtual void Update ()
	{
		// isStopped is written by ModifyFrameDelta, so the view shows standing still whenever the
		// frame step was zeroed, even though the Mover still holds a velocity.
		view.RefreshMovement(isStopped ? Vector2.zero : mover.Velocity);
		view.IsDead = destructible.IsDying;
		if (destructible.IsDying)
		{
			// This runs every frame while dying, and the _isLosing guard in Lose keeps the level
			// loss to one call.
			Lose();
			return;
		}
	}

	public override Vector2 ModifyVelocity (Vector2 vel)
	{
		if (destructible.IsDying)
			return Vector2.zero;

		// When stopped, the emote flags are cleared first, and the repelling and attracting flags
		// below are also forced false. This keeps the animator from showing a reaction while he is
		// blocked.
		bool shouldStop = ShouldStop(vel * Time.deltaTime);
		view.IsStopped = shouldStop;
		if (shouldStop)
		{
			view.IsAttracting = false;
			view.IsRepelling = false;
		}

		// Avoidance is applied before either target steer, so repulsion or attraction adjusts the
		// already-deflected velocity. A repeller in range takes precedence, and attraction is not
		// checked at all.
		vel = DoAvoidance(vel);
		var repulsionTarget = FindClosestRepulsionTargetInRange();
		view.IsRepelling = !shouldStop && repulsionTarget != null;
		if (repulsionTarget != null)
		{
			view.IsAttracting = false;
			return DoRepulsion(vel, repulsionTarget, !shouldStop);
		}
		var attractionTarget = FindClosestAttractionTargetInRange();
		view.IsAttracting = !shouldStop && attractionTarget != null;
		if (attractionTarget != null)
		{
			return DoAttraction(vel, attractionTarget, !shouldStop);
		}
		return vel;
	}

	public override Vector2 ModifyFrameDelta (Vector2 frameDelta)
	{
		if (destructible.IsDying)
			return Vector2.zero;

		// Stopping zeroes the step but returns through DoStopping, so the stopped emote is
		// requested each such frame. The emote throttle in KnightView limits how often it actually
		// plays.
		isStopped = ShouldStop(frameDelta);
		if (isStopped)
		{
			return DoStopping(frameDelta, true);
		}
		return frameDelta;
	}

	public void PickUpStar ()
	{
		view.PickUpStar();
	}

	public void Win ()
	{
		if (_isWinning)
			return;

		// Invulnerability is set only on winning, so a win cannot be followed by a death. Lose
		// does not touch it.
		destructible.IsInvulnerable = true;
		view.HasWon = true;
		_isWinning = true;
		Invoke("ActuallyWin", winLoseDelay);
	}

	protected void ActuallyWin ()
	{
	}

	public void Lose ()
	{
		if (_isLosing)
			return;

		_isLosing = true;
		World.Instance.CurrentLevel.Lose();
		Invoke("ActuallyLose", winLoseDelay);
	}

	protected void ActuallyLose ()
	{
	}

	// Override me to implement your attractor find method. I provided a simple circle-overlap based one.
	protected virtual Collider2D FindClosestAttractionTargetInRange ()
	{
		return FindClosestTargetInRange(attractionRadius, attractionLayerMask);
	}

	// Override me to implement your repeller find method. I provided a simple circle-overlap based one.
	protected virtual Collider2D FindClosestRepulsionTargetInRange ()
	{
		return FindClosestTargetInRange(repulsionRadius, repulsionLayerMask);
	}

	protected virtual bool ShouldStop (Vector2 frameDelta)
	{
		// The test uses the collider radius at the current position. Any overlap with
		// stoppingLayerMask counts as blocked, whatever direction he is moving.
		int possibleStopCollidersCount = Physics2D.OverlapCircleNonAlloc
		(
			mover.Position,
			circleCollider.radius,
			circleCastResults,
			stoppingLayerMask
		);
		return possibleStopCollidersCount > 0;
	}

	protected virtual Vector2 DoAttraction (Vector2 vel, Collider2D target, bool allowEmotes)
	{
		if (allowEmotes)
		{
			view.PlayEmote(view.Emotes.attracted);
		}
		// Origin is his position and target is the attractor, so the added push points toward it.
		return GetMovementTowardsTarget(vel, mover.Position, target.transform.position, attractionSpeed);
	}

	protected virtual Vector2 DoRepulsion (Vector2 vel, Collider2D target, bool allowEmotes)
	{
		if (allowEmotes)
		{
			view.PlayEmote(view.Emotes.repulsed);
		}
		// Origin and target are swapped compared with attraction, so the push points from the
		// repeller to him.
		return GetMovementTowardsTarget(vel, target.transform.position, mover.Position, repulsionSpeed);
	}

	protected virtual Vector2 DoStopping (Vector2 vel, bool allowEmotes)
	{
		if (allowEmotes)
		{
			view.PlayEmote(view.Emotes.stopped);
		}
		return Vector2.zero;
	}

	protected virtual Vector2 DoAvoidance (Vector2 vel)
	{
		float leftRaycastValue = 0f;
		float rightRaycastValue = 0f;
		float currentAngleRadians = mover.FacingAngleRadians;
		// With the default 60 degree cone and 16 rays, the step is 3.75 degrees, so the offsets
		// run from -30 to 30 in 17 steps. The centre ray at 0 is skipped, leaving 16 casts.
		for (
			float angleOffset = -coneOfVisionInDegrees / 2f;
			angleOffset <= coneOfVisionInDegrees / 2f;
			angleOffset += coneOfVisionInDegrees / raycastCount
		)
		{
			if (Mathf.Approximately(angleOffset, 0f))
				continue;

			float raycastAngle = (angleOffset * Mathf.Deg2Rad) + currentAngleRadians;
			var raycastDir = new Vector2(Mathf.Cos(raycastAngle), Mathf.Sin(raycastAngle));
			int raycastResultCount = Physics2D.RaycastNonAlloc
			(
				mover.Position,
				raycastDir,
				raycastResults,
				avoidedRadius,
				avoidedLayerMask
			);
			if (raycastResultCount > 0)
			{
				if (angleOffset < 0)
				{
					// Nearer hits weigh more. With avoidedRadius 2, a hit at distance 0.5 adds 1.5
					// and a hit at 1.9 adds 0.1. Only the first hit of each ray counts.
					leftRaycastValue += (avoidedRadius - raycastResults[0].distance);
				}
				else if (angleOffset > 0)
				{
					rightRaycastValue += (avoidedRadius - raycastResults[0].distance);
				}
			}
			Debug.DrawLine
			(
				mover.Position,
				mover.Position + raycastDir * avoidedRadius,
				(raycastResultCount > 0 ? Color.red : Color.green)
			);
		}

		if (Mathf.Approximately(leftRaycastValue, 0f) && Mathf.Approximately(rightRaycastValue, 0f))
		{
			return vel;
		}

		// The velocity is rotated a quarter turn clockwise. When the negative-offset side weighs
		// more, he is pushed the opposite way, toward the positive offsets. Equal nonzero weights
		// fall to the else branch.
		Vector2 perpendicular = new Vector2(vel.y, -vel.x).normalized;
		if (leftRaycastValue > rightRaycastValue)
		{
			return GetMovementTowardsTarget
			(
				vel,
				mover.Position,
				mover.Position - perpendicular,
				avoidedSpeed
			);
		}
		else
		{
			return GetMovementTowardsTarget
			(
				vel,
				mover.Position,
				mover.Position + perpendicular,
				avoidedSpeed
			);
		}
	}

	protected virtual Collider2D FindClosestTargetInRange (float radius, LayerMask layerMask)
	{
		int circleCastResultsCount = Physics2D.OverlapCircleNonAlloc
		(
			mover.Position,
			radius, 
			circleCastResults,
			layerMask
		);

		Collider2D result = null;
		float resultDistanceSqr = 0f;
		for (int i = 0; i < circleCastResultsCount; i++)
		{
			var targetCollider = circleCastResults[i];
			var targetDirection = 
				(Vector2)targetCollider.transform.position - mover.Position;
			float distanceSqr = targetDirection.sqrMagnitude;
			// Only a candidate nearer than the current best pays for a line-of-sight raycast. A
			// candidate blocked by blockAttractionAndRepulsionThroughLayerMask is skipped, and the
			// previous best stays.
			if (result == null || distanceSqr < resultDistanceSqr)
			{
				float distance = Mathf.Sqrt(distanceSqr);
				var raycast = Physics2D.Raycast
				(
					mover.Position,
					targetDirection.normalized,
					distance,
					blockAttractionAndRepulsionThroughLayerMask
				);
				if (!raycast)
				{
					resultDistanceSqr = distanceSqr;
					result = targetCollider;
				}
			}
		}

		return result;
	}

	protected virtual Vector2 GetMovementTowardsTarget (
		Vector2 vel,
		Vector2 originPos,
		Vector2 targetPos,
		float speed
	)
	{
		var dir = (targetPos - originPos).normalized;
		// The nudge scales with frame time and the result is capped at the Mover's initial speed.
		// For example, vel (2,0), dir (0,1), speed 1 and deltaTime 0.02 gives (2,0.02).
		return Vector3.ClampMagnitude(vel + dir * speed * Time.deltaTime, mover.InitialSpeed);
	}
}
