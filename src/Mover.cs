#region Namespaces
using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// MonoBehaviors derived from ourself are designed to move through simulated steering and / or physics.
/// </summary>
public class Mover : MonoBehaviour
{
    #region Protected Properties
    /// <summary>
    /// Modifier components attached to the same object as this Mover.
    /// </summary>
    protected List<MoverModifier> modifiers;
    #endregion
    #region Public Properties
    /// <summary>
    /// The current base velocity for this mover.
    ///
    /// To modify velocity, it's recommended to use SetVelocity or ModifyVelocity.
    /// This would be helpful for situations like force fields; where you want to affect how a Mover is travelling.
    /// </summary>
    public virtual Vector2 Velocity { get; protected set; }
    /// <summary>
    /// How quickly this mover will travel along its facing direction.
    /// </summary>
    [Tooltip("How quickly this Mover travels.")]
    [SerializeField]
    protected float initialSpeed = 3.0f;
    /// <summary>
    /// The current 2D position of this mover.
    ///
    /// You can set this to move this mover.
    /// </summary>
    public virtual Vector2 Position { get {
            return transform.position;
        } set {
            // Keep the current z; assigning a Vector2 straight to transform.position would reset z
            // to 0.
            transform.position = new Vector3(value.x, value.y, transform.position.z);
        } }
    /// <summary>
    /// The speed in the direction this mover is initially facing towards.
    /// </summary>
    public virtual float InitialSpeed { get {
            return this.initialSpeed;
        } }
    /// <summary>
    /// The angle in degrees this mover is currently facing.
    /// </summary>
    public virtual float FacingAngleDegrees { get {
            return this.FacingAngleRadians * Mathf.Rad2Deg;
        } }
    /// <summary>
    /// The angle in radians this mover is currently facing.
    /// </summary>
    public virtual float FacingAngleRadians { get {
            // Atan2 gives -π to π, measured from the +x axis; a zero velocity reads as 0, i.e.
            // facing right.
            return Mathf.Atan2(this.Velocity.y, this.Velocity.x);
        } }
    #endregion
    #region MonoBehaviors
    public virtual void Awake()
    {
        // collect our modifiers
        modifiers = new List<MoverModifier>(GetComponents<MoverModifier>());
    }
    public virtual void Start()
    {
        // if we're not stopped, initialize our velocity along our facing direction
        if (!Mathf.Approximately(initialSpeed, 0))
        {
            // transform.right drops its z here. At zero speed Velocity keeps its default of (0,0).
            Velocity = transform.right * initialSpeed;
        }
    }
    /// <summary>
    /// We move each frame
    /// </summary>
    public virtual void Update()
    {
        UpdatePosition();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Sets our velocity to this value.
    /// </summary>
    public virtual void SetVelocity(Vector2 vel)
    {
        Velocity = vel;
    }
    /// <summary>
    /// Adds to our velocity
    /// </summary>
    public virtual void ModifyVelocity(Vector2 velChange)
    {
        Velocity += velChange;
    }
    /// <summary>
    /// Updates our position according to our velocity and delta
    /// </summary>
    protected virtual void UpdatePosition()
    {
        // pass our velocity through each modifier
        foreach (var item in modifiers)
        {
            // Unity's bool check is false for destroyed components, so removed modifiers are
            // skipped without rebuilding the list.
            if (item && item.Enabled)
            {
                // The result is stored back into Velocity, so velocity changes carry over between
                // frames. Delta and final-position changes apply to this frame only.
                Velocity = item.ModifyVelocity(Velocity);
            }
        }

        // calculate movement for this frame
        var delta = Velocity * Time.deltaTime;
        // Stages run in a fixed order: velocity, then frame delta, then final position. Within
        // each stage, each modifier sees the previous one's output.
        foreach (var item in modifiers)
        {
            if (item && item.Enabled)
            {
                delta = item.ModifyFrameDelta(delta);
            }
        }
        // move our position
        var newPosition = Position + delta;
        foreach (var item in modifiers)
        {
            if (item && item.Enabled)
            {
                newPosition = item.ModifyFinalPosition(newPosition);
            }
        }
        Position = newPosition;
    }
    #endregion
}
