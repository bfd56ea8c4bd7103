/*
 * Polls the keyboard every frame and reports movement and the interact key through single-slot
 * delegates. Callers assign these delegates through write-only properties. While input is allowed,
 * each frame reports held directions, then released directions, then a Space press, then a Space
 * release. Left and right form one axis and up and down form another. A diagonal can therefore
 * produce two callbacks in one frame, but opposite keys on the same axis produce only one.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    public delegate void DirectionHeldDelegate(Vector2 direction);
    public delegate void DirectionUpDelegate(Vector2 direction);
    public delegate void InteractDownDelegate();
    public delegate void InteractUpDelegate();
    
    /// <summary>
    /// Assigning a handler replaces the earlier one rather than adding to it. Assigning null
    /// silences the callback, since every call site checks for null first.
    /// </summary>
    public DirectionHeldDelegate OnDirectionHeld
    {
        set { directionHeldDelegate = value; }
    }
    
    public bool AllowInput
    {
        // While this is false, Update skips all detection, and no callback fires until it is set
        // back to true.
        set { allowInput = value; }
    }
    
    public DirectionUpDelegate OnDirectionUp
    {
        set { directionUpDelegate = value; }
    }

    public InteractDownDelegate OnInteractDown
    {
        set { interactDownDelegate = value; }
    }
    
    public InteractUpDelegate OnInteractUp
    {
        set { interactUpDelegate = value; }
    }
    
    [Tooltip("Whether or not we are currently listening for input")]
    [SerializeField]
    protected bool allowInput = true;

    protected DirectionHeldDelegate directionHeldDelegate;
    protected DirectionUpDelegate directionUpDelegate;
    protected InteractDownDelegate interactDownDelegate;
    protected InteractUpDelegate interactUpDelegate;

	private void Update ()
    {
        if(allowInput)
        {
            DetectDirectionsHeld();
            DetectDirectionsUp();
            DetectInteractDown();
            DetectInteractUp();
        }
    }
    
    protected void DetectDirectionsHeld()
    {
        // Left takes priority over right: when A or the left arrow is held, the right check is
        // skipped. Up likewise takes priority over down.
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            if(directionHeldDelegate != null) directionHeldDelegate(new Vector2(-1, 0));
        }
        else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            if(directionHeldDelegate != null) directionHeldDelegate(new Vector2(1, 0));
        }
        
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            if (directionHeldDelegate != null) directionHeldDelegate(new Vector2(0, 1));
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            if (directionHeldDelegate != null) directionHeldDelegate(new Vector2(0, -1));
        }
    }

    protected void DetectDirectionsUp()
    {
        // Releases follow the same priority, so releasing A and D in the same frame reports only
        // left.
        if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
        {
            if (directionUpDelegate != null) directionUpDelegate(new Vector2(-1, 0));
        }
        else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
        {
            if (directionUpDelegate != null) directionUpDelegate(new Vector2(1, 0));
        }

        if (Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.UpArrow))
        {
            if (directionUpDelegate != null) directionUpDelegate(new Vector2(0, 1));
        }
        else if (Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.DownArrow))
        {
            if (directionUpDelegate != null) directionUpDelegate(new Vector2(0, -1));
        }
    }

    protected void DetectInteractDown()
    {
        // GetKeyDown is true only in the frame the key goes down, while held directions repeat
        // every frame the key stays down.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if(interactDownDelegate != null) interactDownDelegate();
        }
    }

    protected void DetectInteractUp()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            if (interactUpDelegate != null) interactUpDelegate();
        }
    }
}
