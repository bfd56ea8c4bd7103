#region Namespaces
using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// Loops through patrol points. It chases the closest visible attractor only while it is within
/// attractCutoff of its patrol path.
/// </summary>
public class PatrollingEnemyController : EnemyController
{
    #region Inspector
    /// <summary>
    /// The player
    /// </summary>
    [Tooltip("The view for the player")]
    [SerializeField]
    protected CharacterView view;
    /// <summary>
    /// The Points that the enemy goes between
    /// </summary>
    [Tooltip("The list of transforms this enemy will patrol between")]
    [SerializeField]
    protected List<Transform> patrolPoints;
    /// <summary>
    /// The range from target that the enemy needs to reach to consider it has reached the target
    /// </summary>
    [Tooltip("The cutoff for when the character reaches the patrol point")]
    [SerializeField]
    protected float reachedPointCutoff;
    /// <summary>
    /// The range where the player needs to be from the attract rune for the enemy to notice it and get attracted to it from the patrol path
    /// </summary>
    [Tooltip("The cutoff for when the character gets attracted to the attract rune")]
    [SerializeField]
    protected float attractCutoff;
    #endregion
    #region Private Properties
    /// <summary>
    /// The current index pertaining to what element in the list is the target point
    /// </summary>
    private int currentPatrolIndex;
    #endregion
    // Start is called before the first frame update
    void Start()
    {
        // The patrol always begins at the first point in the list.
        currentPatrolIndex = 0;
    }
    // Update is called once per frame
    void Update()
    {
        // With no patrol points the enemy neither steers nor refreshes its view, and the Mover
        // keeps its current velocity.
        if (patrolPoints.Count <= 0)
        {
            return;
        }
        //refresh the view with our current movement
        view.RefreshMovement(mover.Velocity);
        //finds the closest object of the given layer(the ones the enemy is attracted to)
        Collider2D potentialAttractor = FindClosestTargetInRange(transform.position, attractionRadius, attractionLayerMask);
        //if an attractor is found, is within range
        if (potentialAttractor != null && Vector2.Distance(GetClosestPointFromListOfPoints(patrolPoints, transform.position), transform.position) < attractCutoff)
        {
            //move towards the attracto
            MoveTowardsPoint(potentialAttractor.transform.position);
        }
        else
        {
            //if close to the target point, increment to the next point in the list
            if (HasReachedCurrentPoint())
            {
                // Advances at most one point per frame, and only when within reachedPointCutoff of
                // the current point.
                currentPatrolIndex++;
                if (currentPatrolIndex >= patrolPoints.Count)
                {
                    // Wraps to the first point, so the route loops A, B, C, A. The C-to-A leg is
                    // not part of the path used by GetClosestPointFromListOfPoints, which only
                    // joins neighbouring points.
                    currentPatrolIndex = 0;
                }
            }
            //move twoards point
            MoveTowardsPoint(patrolPoints[currentPatrolIndex].position);
        }


    }
    ///<summary>
    //determines if the bot is close to the target point
    /// </summary>
    private bool HasReachedCurrentPoint()
    {
        //if the bot is within a certain distance of the patrol point, return true
        if (Vector2.Distance(patrolPoints[currentPatrolIndex].position, transform.position) < reachedPointCutoff)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// finds the closest point in a list of points to a given point using the line segment system
    /// </summary>
    public Vector2 GetClosestPointFromListOfPoints(List<Transform> points, Vector2 pointFrom)
    {
        //largest possible distance
        float closestDistance = float.MaxValue;
        //actual point will be overwritten
        Vector2 closestPoint = pointFrom;
        //for each point in the list of points
        for (int i = 0; i < points.Count; i++)
        {
            //if this point is not the last point in the list
            if (points.Count > i + 1)
            {
                //find the closest point on the line segment formed by the current index point and the following index point in the list,
                //we know that the closest point will always be on this line
                var tempComparePoint = GetClosestPointOnLineSegment(points[i].position, points[i + 1].position, pointFrom);
                //the distance between the comparison point and the given point
                var tempDistance = Vector2.Distance(tempComparePoint, pointFrom);
                //if the temp distance is less than the current closest distance, update the closest point and closest distance
                if (tempDistance < closestDistance)
                {
                    // The strict less-than keeps the earlier segment on a tie.
                    closestPoint = tempComparePoint;
                    closestDistance = tempDistance;
                }
            }
        }
        // With fewer than two points there is no segment and pointFrom itself comes back. Its
        // distance is then 0, which is always under a positive attractCutoff.
        return closestPoint;
    }
    /// <summary>
    /// Finds the point on a line segment that is closest to the given point
    /// </summary>
    public Vector2 GetClosestPointOnLineSegment(Vector2 lineStartPoint, Vector2 lineEndPoint, Vector2 pointFrom)
    {       
        //vector from the start of the line to the point we are getting info about
        var tempStartPointVector = pointFrom - lineStartPoint;
        //vector from the start of the lint to the end of the line
        var tempStartToEndVector = lineEndPoint - lineStartPoint;
        //the squared magnitude of the vector from the start of the line to the end of the line
        var tempStartToEndMagnitude = tempStartToEndVector.SqrMagnitude();
        //a number representing which part of the line the comparison point will be along
        //dots the start point vector with the start to end vector then divides the result by the squared magnitude of the start to end vector
        float t = Vector2.Dot(tempStartPointVector, tempStartToEndVector) / tempStartToEndMagnitude;
        //if t is less than 0, then the closest point will be the start of the line segment
        if (t < 0)
        {
            // t is the projection fraction along the segment. For start (0,0), end (4,0) and point
            // (2,3), t = 8 / 16 = 0.5, giving (2,0). Below 0 the point lies before the start.
            return lineStartPoint;
        }
        //or if t is greater than one, in which case the closest point will be the endpoint of the line segment
        else if (t > 1)
        {
            // Past the end of the segment, so it is clamped to the endpoint.
            return lineEndPoint;
        }
        //else, the closest point will be directly on the line segment, essentially the start position adjusted along the line multiplied by the t value.
        return lineStartPoint + tempStartToEndVector * t;
    }
    /// <summary>
    /// visual aid for the attraction radius 
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Drawn around the current position, so the circle moves with the enemy.
        Gizmos.DrawWireSphere(transform.position, attractionRadius);
    }
}
