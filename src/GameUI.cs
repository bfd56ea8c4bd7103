#region Namespaces
using UnityEngine;
using TMPro;
#endregion

/// <summary>
/// Controls what's shown on the in-game grid while playing.
/// </summary>
public class GameUI : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// Text at the top of the screen displaying the current level number.
    /// </summary>
    [Tooltip("Text that shows the trial number at the start of the level.")]
    [SerializeField]
    protected TextMeshProUGUI levelIntroText = null;
    /// <summary>
    /// All of the StarUIs in sequential order.
    /// Hook these up so we can play the jump animatons.
    /// </summary>
    [Tooltip("We'll tell all of these stars to play as we animate them.")]
    [SerializeField]
    protected StarUI[] starUIs = null;
    /// <summary>
    /// Animator bool used when the level is won.
    /// </summary>
    [Tooltip("Animator bool for when we've won.")]
    [SerializeField]
    protected string animatorBoolWon = "won";
    /// <summary>
    /// Animator bool used when the level is lost.
    /// </summary>
    [Tooltip("Animator bool for when we've lost.")]
    [SerializeField]
    protected string animatorBoolLost = "lost";
    /// <summary>
    /// The animator that controls the win / lose menu when appearing / disappearing.
    /// </summary>
    [Tooltip("The animator that controls win/lose game overlays.")]
    [SerializeField]
    protected Animator animator = null;
    /// <summary>
    /// If we have any sounds for when we click continue on the level complete screen, play them here.
    /// </summary>
    [Tooltip("Sounds played for clicking to go to the next level.")]
    [SerializeField]
    protected AudioClip[] nextLevelButtonSounds = null;
    /// <summary>
    /// If we have any sounds for when we click restart on the level complete screen, play them here.
    /// </summary>
    [Tooltip("Sounds played for clicking to restart the level.")]
    [SerializeField]
    protected AudioClip[] restartLevelButtonSounds = null;
    /// <summary>
    /// If we have any sounds for when we go back to the main screen on the level complete screen, play them here.
    /// </summary>
    [Tooltip("Sounds played for clicking to go to level select.")]
    [SerializeField]
    protected AudioClip[] levelSelectButtonSounds = null;
    #endregion
    #region MonoBehaviors
    public void Start()
    {
        // Without a World there is no level number or count, so the intro text is left as
        // authored.
        if (World.Instance == null)
        {
            return;
        }
        if (levelIntroText != null)
        {
            // CurrentLevelIndex is zero-based, so index 0 of 5 shows "Trial 1 of 5".
            levelIntroText.text = "Trial " + (World.Instance.CurrentLevelIndex + 1) + " of " + World.Instance.LevelCount;
        }
    }
    public void Update()
    {
        // Runs every frame, so the overlay is skipped until both the animator and a Game exist.
        if (animator == null || Game.Instance == null)
        {
            return;
        }
        // Both bools are written every frame, so the overlay follows Game's state, including going
        // back to false.
        animator.SetBool(animatorBoolWon, Game.Instance.WonLevel);
        animator.SetBool(animatorBoolLost, Game.Instance.LostLevel);
    }
    #endregion
    #region Methods
    /// <summary>
    /// Call this to make the game advance to the next level.
    /// </summary>
    public void GoToNextLevel()
    {
        // The click sound starts before Game changes level.
        Sounds.Play(nextLevelButtonSounds);
        Game.Instance.GoToNextLevel();
    }
    /// <summary>
    /// Call this to reset the current level.
    /// </summary>
    public void RestartLevel()
    {
        Sounds.Play(restartLevelButtonSounds);
        Game.Instance.RestartLevel();
    }
    /// <summary>
    /// Call this to go back to the level selection screen.
    /// </summary>
    public void GoToLevelSelect()
    {
        Sounds.Play(levelSelectButtonSounds);
        // Music is stopped before the scene load.
        MusicController.Instance.Stop();
        SceneLoader.LoadScene("LevelSelectScene");
    }
    #region Animator Callbacks
    /// <summary>
    /// We call this from the animator when it's time to make the first star appear.
    /// </summary>
    public void AnimatorPlayStar1()
    {
        // The length checks let fewer than three stars be hooked up. Animator events for stars
        // that aren't there do nothing.
        if (starUIs.Length >= 1)
        {
            // This only makes the star appear. Whether it shows as collected is decided by StarUI
            // from the current star count.
            starUIs[0].PlayAppear();
        }
    }
    /// <summary>
    /// We call this from the animator when it's time to make the second star appear.
    /// </summary>
    public void AnimatorPlayStar2()
    {
        if (starUIs.Length >= 2)
        {
            starUIs[1].PlayAppear();
        }
    }
    /// <summary>
    /// We call this from the animator when it's time to make the third star appear.
    /// </summary>
    public void AnimatorPlayStar3()
    {
        if (starUIs.Length >= 3)
        {
            starUIs[2].PlayAppear();
        }
    }
    #endregion
    #endregion
}
