/*
 * Follows a target by easing the camera toward the position that would put the target at the
 * center of the viewport.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public Transform target;
    
    protected Camera[] cameras;
    
    public float damping = 0.5f;
    
    private Vector3 vel = Vector3.zero;
    
    public void Start ()
    {
        cameras = GetComponentsInChildren<Camera>();
    }

    /// <summary>
    /// LateUpdate runs after every Update call, so the target has already moved this frame.
    /// </summary>
    public void LateUpdate()
    {
        if(target == null)
        {
            return;
        }

        Camera camera = GetComponent<Camera>();

        // Find offset in viewport.
        Vector3 viewportPoint = camera.WorldToViewportPoint(target.position);
        // Find offset in world.
        Vector3 offsetInWorld = target.position - camera.ViewportToWorldPoint(new Vector3(.5f, .5f, viewportPoint.z));

        Vector3 destinationPosition = transform.position + offsetInWorld;
        // SmoothDamp keeps its running velocity in vel between frames; damping is roughly how many
        // seconds it takes to arrive.
        transform.position = Vector3.SmoothDamp(transform.position, destinationPosition, ref vel, damping);
    }
}
