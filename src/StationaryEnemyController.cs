#region Namespaces
using UnityEngine;
#endregion

/// <summary>
/// Controls any enemy that stands still.
/// </summary>
public class StationaryEnemyController : EnemyController
{
    #region Inspector
    /// <summary>
    /// The minimum distance the enemy can be from its home position.
    /// </summary>
    private float distanceCutoff = 0.25f;
    #endregion
    #region Private Properties
    /// <summary>
    /// Where the enemy lives.
    /// </summary>
    private Vector2 basePosition;
    #endregion
    #region MonoBehaviors
    private void Start()
    {
        // Home is wherever the enemy stands when Start runs.
        basePosition = transform.position;
    }
    /// <summary>
    /// Updates our movement for this frame.
    /// </summary>
    public void Update()
    {
     
        // Chasing an attractor takes priority over returning home.
        var potentialAttractor = FindClosestTargetInRange(transform.position, attractionRadius, attractionLayerMask);
        if (potentialAttractor != null)
        {
            MoveTowardsPoint(potentialAttractor.transform.position);
        }
        else if(Vector2.Distance(transform.position, basePosition) > distanceCutoff)
        {
            // Within 0.25 units of home no steering is applied, so the Mover keeps whatever
            // velocity it has.
            MoveTowardsPoint(basePosition);
        }
    }
    /// <summary>
    /// visual aid for the attract radius
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Drawn at basePosition, which stays (0,0) until Start runs. The detection circle itself
        // is centred on the current position.
        Gizmos.DrawWireSphere(basePosition, attractionRadius);
    }
    #endregion
}
