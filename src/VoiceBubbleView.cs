#region Namespaces
using UnityEngine;
using TMPro;
#endregion

/// <summary>
/// The view for the voice bubble appearing above the player, which is where the story content is shown.
/// </summary>
public class VoiceBubbleView : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// The text field we'll put the text in.
    /// </summary>
    [Tooltip("This is what we set text on.")]
    [SerializeField]
    protected TextMeshPro bubbleText = null;
    /// <summary>
    /// The animator that controls appearing/disappearing.
    /// </summary>
    [Tooltip("Animator for controlling appearing / disappearing.")]
    [SerializeField]
    protected Animator animator = null;
    /// <summary>
    /// This trigger lets us start to appear from not showing.
    /// </summary>
    [Tooltip("Trigger to show the bubble.")]
    [SerializeField]
    protected string animatorTriggerShow = "show";
    #endregion
    #region MonoBehaviors
    public void Start()
    {
        // TextMeshPro world text draws through a MeshRenderer, so its sorting is set on the
        // renderer rather than on a canvas.
        var bubbleRenderer = bubbleText.GetComponent<MeshRenderer>();
        bubbleRenderer.sortingLayerName = "UI";
        // Sorts on the "UI" layer at order 11, above anything on that layer with a lower order.
        bubbleRenderer.sortingOrder = 11;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Call this whenever we want to show a new line of text.
    /// </summary>
    public void SetText(string text)
    {
        bubbleText.text = text;
        // The trigger fires on every call, even if the text is unchanged, so the show animation
        // replays.
        animator.SetTrigger(animatorTriggerShow);
    }
    #endregion
    #region Properties
    public bool TextIsFlipped { set {
            // The bubble is mirrored with its speaker, so the text mirrors back to read the right way round.
            Vector3 scale = bubbleText.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (value ? -1 : 1);
            bubbleText.transform.localScale = scale;
        } }
    #endregion
}
