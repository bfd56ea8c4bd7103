#region Namespaces
using UnityEngine;
#endregion

/// <summary>
/// The UI star that shows in the level message when the player collects stars.
/// </summary>
public class StarUI : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// How many stars we need to collect to show.
    /// </summary>
    [Tooltip("You need to have aquired this many stars to show this one.")]
    [SerializeField]
    protected int starNumber = 1;
    /// <summary>
    /// Animator we use to control what's active etc.
    /// </summary>
    [Tooltip("Use this to control what's shown etc.")]
    [SerializeField]
    protected Animator animator = null;
    /// <summary>
    /// Animator bool used for whether or not we've got the star.
    /// </summary>
    [Tooltip("Animator bool for whether or not this star has been collected.")]
    [SerializeField]
    protected string animatorBoolGotStar = null;
    /// <summary>
    /// Animator bool used for whether or not the star is appearing.
    /// </summary>
    [Tooltip("Animator bool for whether or not this star is showing.")]
    [SerializeField]
    protected string animatorBoolShowing = null;
    #endregion
    #region MonoBehaviors
    public void Update()
    {
        // starNumber is a count, not an index. Star 1 shows once at least one star is collected,
        // and starNumber 0 always counts as got.
        bool gotStar = Star.CurrentStarCount >= starNumber;
        // Re-evaluated every frame, so the star follows the count while it's on screen.
        animator.SetBool(animatorBoolGotStar, gotStar);
    }
    #endregion
    #region Methods
    /// <summary>
    /// Call this to show this star when applicable.
    /// </summary>
    public void PlayAppear()
    {
        // Only ever sets showing to true; nothing in this class sets it back.
        animator.SetBool(animatorBoolShowing, true);
    }
    #endregion
}
