using UnityEngine;

// This class serves as a place for our Mover class to call methods on our character or other components.
// Overriding allows us to slightly alter the velocity the mover uses, variably based on the subclass.
public class MoverModifier : MonoBehaviour {
	// allow enabling or disabling an instance from working
	public bool Enabled {
		get { return _enabled; }
		set { _enabled = value; }
	}
	private bool _enabled = true;

	#pragma warning disable 1591
	/// <summary>
	/// The base hooks return their input unchanged, so a subclass that overrides only one hook
	/// leaves the other values as they were.
	/// </summary>
	public virtual Vector2 ModifyVelocity(Vector2 vel) {
		return vel;
	}
	#pragma warning restore 1591
	
	#pragma warning disable 1591
	/// <summary>
	/// Receives the per-frame movement step, separate from the velocity it came from.
	/// </summary>
	public virtual Vector2 ModifyFrameDelta(Vector2 frameDelta) {
		return frameDelta;
	}
	#pragma warning restore 1591
	
	#pragma warning disable 1591
	public virtual Vector2 ModifyFinalPosition(Vector2 finalPosition) {
		return finalPosition;
	}
	#pragma warning restore 1591
}
