/*
 * Drives the player from InputController callbacks that are assigned in Awake. Holding a direction
 * accelerates the Mover and disables the friction modifier, and releasing it re-enables friction.
 * Interact-down hides the nearest rune in pickupRadius, searching attraction, then repulsion, then
 * stop layers. Interact-up reactivates that rune at the player's position. Win and Lose zero the
 * velocity and disable input.
 */
using UnityEngine;

[RequireComponent(typeof(Mover))]
[RequireComponent(typeof(FrictionMoverModifier))]
[RequireComponent(typeof(InputController))]
public class PlayerController : MonoBehaviour
{
	[Tooltip("The view for the player")]
	[SerializeField]
	protected PlayerView view;
	[Tooltip("The speed at which the player speeds up")]
	[SerializeField]
	protected float walkSpeed;
	[Tooltip("The maximum speed the player can move")]
	[SerializeField]
	protected float maxSpeed;
	[Tooltip("How close you have to be to pickup items")]
	[SerializeField]
	protected float pickupRadius = 1.0f;
	[Tooltip("The LayerMask for attraction objects player can pick up")]
	[SerializeField]
	protected LayerMask attractionLayerMask;
	[Tooltip("The LayerMask for repulsion objects player can pick up")]
	[SerializeField]
	protected LayerMask repulsionLayerMask;
	[Tooltip("The LayerMask for stop objects player can pick up")]
	[SerializeField]
	protected LayerMask stopLayerMask;

	protected Mover mover;
	protected FrictionMoverModifier moverModifier;
	protected InputController inputController;
	protected Rune heldRune;

	protected Collider2D[] circleCastResults = new Collider2D[64];
	protected bool _isWinning = false;

	protected void Awake ()
	{
		mover = GetComponent<Mover>();
		moverModifier = GetComponent<FrictionMoverModifier>();
		inputController = GetComponent<InputController>();
		inputController.OnDirectionHeld = OnDirectionHeld;
		inputController.OnDirectionUp = OnDirectionUp;
		inputController.OnInteractDown = OnInteractDown;
		inputController.OnInteractUp = OnInteractUp;
		// The main camera's listener is disabled when the player awakes.
		Camera.main.GetComponent<AudioListener>().enabled = false;
	}

	protected void Update ()
	{
		view.RefreshMovement(mover.Velocity);
	}

	public void Win ()
	{
		if (_isWinning)
			return;

		// The _isWinning guard keeps the won state and its end emote from being triggered twice.
		// Lose has no guard and simply repeats its two steps.
		mover.SetVelocity(Vector2.zero);
		inputController.AllowInput = false;
		view.HasWon = true;
		_isWinning = true;
	}

	public void Lose ()
	{
		mover.SetVelocity(Vector2.zero);
		inputController.AllowInput = false;
	}

	public void OnCollisionEnter2D (Collision2D col)
	{
		view.BumpedWall();
	}

	protected void OnDirectionHeld (Vector2 direction)
	{
		ApplyVelocity(direction, walkSpeed);
		// Friction stays off for as long as the direction is held, so the player only slows down
		// after OnDirectionUp.
		moverModifier.Enabled = false;
	}

	protected void OnDirectionUp (Vector2 direction)
	{
		moverModifier.Enabled = true;
	}

	protected void OnInteractDown ()
	{
		// The first layer that yields any collider wins, even if a rune on a later layer is
		// nearer.
		var pickupCollider = FindClosestAttractionTargetInRange();
		if (pickupCollider == null)
		{
			pickupCollider = FindClosestRepulsionTargetInRange();
		}
		if (pickupCollider == null)
		{
			pickupCollider = FindClosestStopTargetInRange();
		}
		
		if (pickupCollider == null)
			return;

		heldRune = pickupCollider.GetComponent<Rune>();
		view.SetHeldSprite(heldRune.MainSpriteRenderer.sprite);
		view.HasRune = true;
		// The rune is deactivated rather than destroyed, so OnInteractUp can restore the same
		// object.
		heldRune.gameObject.SetActive(false);
	}

	protected void OnInteractUp ()
	{
		if (heldRune == null)
			return;

		heldRune.gameObject.SetActive(true);
		// The rune reappears at the player's position, not at the place it was picked up from.
		heldRune.transform.position = transform.position;
		
		view.SetHeldSprite(null);
		view.HasRune = false;
		heldRune = null;
	}

	protected void ApplyVelocity (Vector2 direction, float speed)
	{
		// For example, walkSpeed 20 at deltaTime 0.02 adds 0.4 per frame along the input, and the
		// total is capped at maxSpeed.
		Vector2 setVel = Vector3.ClampMagnitude(mover.Velocity + direction * speed * Time.deltaTime, maxSpeed);
		mover.SetVelocity(setVel);

	}

	// Override me to implement your attractor find method. I provided a simple circle-overlap based one.
	protected virtual Collider2D FindClosestAttractionTargetInRange ()
	{
		return FindClosestTargetInRange(pickupRadius, attractionLayerMask);
	}

	// Override me to implement your repeller find method. I provided a simple circle-overlap based one.
	protected virtual Collider2D FindClosestRepulsionTargetInRange ()
	{
		return FindClosestTargetInRange(pickupRadius, repulsionLayerMask);
	}

	// Override me to implement your stopper find method. I provided a simple circle-overlap based one.
	protected virtual Collider2D FindClosestStopTargetInRange ()
	{
		return FindClosestTargetInRange(pickupRadius, stopLayerMask);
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
			float distanceSqr = 
				(mover.Position - (Vector2)targetCollider.transform.position).sqrMagnitude;
			// Unlike the knight's search, this one does no line-of-sight raycast, so the nearest
			// overlap is taken even behind walls.
			if (result == null || distanceSqr < resultDistanceSqr)
			{
				resultDistanceSqr = distanceSqr;
				result = targetCollider;
			}
		}
		return result;
	}
}
