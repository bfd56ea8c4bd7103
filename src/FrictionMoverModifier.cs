/*
 * Scales a mover's velocity down each frame by an amount tied to frame time. For example, a
 * friction of 0.9 at 0.02 s per frame multiplies velocity by 0.982.
 */
using UnityEngine;

public class FrictionMoverModifier : MoverModifier
{
    [Tooltip("The friction applied to mover. The higher the friction the " +
        "faster it stops")]
    [SerializeField]
    protected float frictionValue = 0.9f;

	public override Vector2 ModifyVelocity (Vector2 vel)
    {
        return vel * (1f - (frictionValue * Time.deltaTime));
    }
}
