#region Namespaces
using UnityEngine;
#endregion

/// <summary>
/// Detects when the player enters this area.
/// Tells something else to show the tooltip.
/// </summary>
public class TooltipArea : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// The object we use to display the tooltip.
    /// </summary>
    [Tooltip("Use a VoiceBubbleView to show a tooltip.")]
    [SerializeField]
    protected VoiceBubbleView tooltipView = null;
    /// <summary>
    /// The tooltip we'll try showing.
    /// </summary>
    [Tooltip("Show this tooltip text.")]
    [SerializeField]
    protected string text = null;
    #endregion
    #region MonoBehaviors
    public void OnTriggerEnter2D(Collider2D coll)
    {
        // Only colliders carrying a PlayerController show the tooltip. Each new entry replays the
        // show animation.
        if (coll.GetComponent<PlayerController>() != null)
        {
            tooltipView.SetText(text);
        }
    }
    #endregion
}
