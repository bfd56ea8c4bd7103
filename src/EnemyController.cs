#region Namespaces
using UnityEngine;
#endregion

/// <summary>
/// Controls the brains and movement of an Enemy.
/// </summary>
[RequireComponent(typeof(Mover))]
public class EnemyController : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// The Layer(s) the enemy is currently and can potentially chase after.
    /// </summary>
    [Tooltip("He's attracted to everything within this LayerMask.")]
    [SerializeField]
    protected LayerMask attractionLayerMask = 0;
    /// <summary>
    /// The Layer(s) the enemy cannot see through. The enemy won't be able to see things through cover if this is hooked up correctly.
    /// </summary>
    [Tooltip("If a raycast to a trarget hits any of this, then he will not be attracted.")]
    [SerializeField]
    protected LayerMask blockAttractionThroughLayerMask = 0;
    /// <summary>
    /// The Radius of the circle that checks for objects to follow around the enemy i.e to chase after the player when in this circle.
    /// </summary>
    [Tooltip("If he's this close to an attractor, he'll move towards it.")]
    [SerializeField]
    protected float attractionRadius = 2;
    /// <summary>
    /// How fast the enemy accelerates to his top speed.
    /// </summary>
    [Tooltip("How quickly the character speeds up")]
    [SerializeField]
    protected float accelerationSpeed = 0;
    /// <summary>
    /// The maximum speed the enemy can reach.
    /// </summary>
    [Tooltip("How quickly the character can move max")]
    [SerializeField]
    protected float maxSpeed = 0;
    #endregion
    #region Private Properties
    /// <summary>
    /// The script that moves the enemy.
    /// </summary>
    protected Mover mover = null;
    #endregion
    #region MonoBehaviors
    protected virtual void Awake()
    {
        // RequireComponent guarantees a Mover on this object.
        mover = GetComponent<Mover>();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Call this to get the closest collider around a point.
    /// </summary>
    protected virtual Collider2D FindClosestTargetInRange(Vector2 centerPoint, float radius, LayerMask layerMask)
    {
        // Results fill the shared 64-slot buffer. Overlaps beyond 64 are dropped, so resultCount
        // never exceeds 64.
        int resultCount = Physics2D.OverlapCircleNonAlloc(centerPoint, radius, circleCastResults, layerMask);
        Collider2D closestCollider = null;
        // The 0 start is never compared alone; the null check takes the first unblocked candidate.
        float closestSqrDistance = 0;
        for (int i = 0; i < resultCount; i++)
        {
            // If we don't have a collider or this collider is closer than the current closest.
            var checkCollider = circleCastResults[i];
            var toTarget = (Vector2)checkCollider.transform.position - centerPoint;
            var sqrDistance = toTarget.sqrMagnitude;
            // Distance is measured to the collider's transform position, not its nearest edge.
            if (closestCollider == null || sqrDistance < closestSqrDistance)
            {
                // Precheck for raycast blocking.
                if (!Physics2D.Raycast(centerPoint, toTarget.normalized, Mathf.Sqrt(sqrDistance), blockAttractionThroughLayerMask))
                {
                    // Only targets with a clear line count, so a nearer blocked target does not
                    // stop a farther visible one being chosen.
                    closestSqrDistance = sqrDistance;
                    closestCollider = checkCollider;
                }
            }
        }
        // Null when nothing is in the radius or every candidate is blocked.
        return closestCollider;
    }
    /// <summary>
    /// Call this to move the enemy towards a point.
    /// </summary>
    protected void MoveTowardsPoint(Vector2 moveTo)
    {
        // The axis is not normalized, so pull grows with distance. At 2 units away with
        // acceleration 3, velocity gains 6 × deltaTime this frame.
        var axis = moveTo - (Vector2)transform.position;
        // Clamped to maxSpeed, so the default maxSpeed of 0 keeps the enemy still.
        var newVelocity = (Vector2)Vector3.ClampMagnitude(mover.Velocity + axis * accelerationSpeed * Time.deltaTime, maxSpeed);
        mover.SetVelocity(newVelocity);
    }
    #endregion
    /// <summary>
    /// Reused by every call so the overlap query does not allocate.
    /// </summary>
    protected Collider2D[] circleCastResults = new Collider2D[64];
}
