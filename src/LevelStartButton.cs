#region Namespaces
using System;
using UnityEngine;
using TMPro;
#endregion

/// <summary>
/// This is a button that the player can click on to start a level.
/// </summary>
public class LevelStartButton : MonoBehaviour
{
    #region Types
    /// <summary>
    /// Serializable so each pair can be edited as an array element in the inspector.
    /// </summary>
    [Serializable]
    public struct StarPanel
    {
        public GameObject empty;
        public GameObject full;
    }
    #endregion
    #region Inspector
    /// <summary>
    /// The level number we'll load when clicked.
    /// </summary>
    [Tooltip("We'll load this level number when our button is clicked on, but you need to hook up the callback.")]
    [SerializeField]
    protected int levelIndex;
    /// <summary>
    /// The star panels for this level.
    /// Empty for hiding, full for showing.
    /// </summary>
    [Tooltip("All of our star panels, if any.")]
    [SerializeField]
    protected StarPanel[] starPanels = null;
    /// <summary>
    /// We need this in case our level is locked.
    /// </summary>
    [Tooltip("The parent to our stars, we'll hide this if the level is locked.")]
    [SerializeField]
    protected GameObject starParent = null;
    /// <summary>
    /// We'll set this to the level number, or - if the level is locked - a ?.
    /// </summary>
    [Tooltip("The text field for this level. We'll set the text appropriately if it's provided.")]
    [SerializeField]
    protected TextMeshProUGUI levelNumberText = null;
    #endregion
    #region MonoBehaviors
    public void Start()
    {
        // Without a level number text, none of the lock or star display is set up, and the scene's
        // defaults remain.
        if (levelNumberText != null)
        {
            // The maximum is compared as a zero-based index, so a maximum of 0 unlocks only the
            // first level.
            bool isUnlocked = levelIndex <= World.MaximumUnlockedLevel;
            // Index 20 and above hides stars even when unlocked. It shows "!" once index 19 is
            // unlocked, and "?" otherwise.
            if (levelIndex >= 20)
            {
                starParent.gameObject.SetActive(false);
                levelNumberText.text = World.MaximumUnlockedLevel >= 19 ? "!" : "?";
            }
            else if (isUnlocked)
            {
                levelNumberText.text = (levelIndex + 1) + "";
                starParent.gameObject.SetActive(true);
                for (int i = 0; i < starPanels.Length; i++)
                {
                    // Empty and full panels are complementary. With 2 stars earned and 3 panels,
                    // panels 0 and 1 show full and panel 2 shows empty.
                    starPanels[i].empty.SetActive(Star.GetMaximumStarCount(levelIndex) <= i);
                    starPanels[i].full.SetActive(Star.GetMaximumStarCount(levelIndex) > i);
                }
            }
            else
            {
                levelNumberText.text = "?";
                starParent.gameObject.SetActive(false);
            }
        }
    }
    #endregion
    #region Methods
    /// <summary>
    /// Call this to load this level, however you've hooked it up.
    /// </summary>
    public void LoadLevel()
    {
        // Clicks on levels past the unlocked maximum are ignored.
        if (levelIndex > World.MaximumUnlockedLevel)
        {
            return;
        }
        // Set before either load path so the level choice is in place whichever way the game
        // starts.
        World.LevelToLoad = levelIndex;
        // we'll go through the bootstrapper if we're not in the game
        if (World.Instance == null)
        {
            SceneLoader.LoadScene("BootstrapperScene");
        }
        // Or go through the world if it exists
        else
        {
            World.Instance.LoadFirstLevel();
        }
    }
    #endregion
}
