/*
 * A collectible that the knight picks up, together with a per-level best star count kept in
 * PlayerPrefs. Each pickup raises a shared static count. Level.Win calls ScoreCurrentStars, which
 * stores the count only if it beats the saved best.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
    public bool WasPickedUp { get; protected set; }

    [Tooltip("Our animator for playing effects.")]
    [SerializeField]
    protected Animator animator;

    [Tooltip("We'll toggle this bool once picked up.")]
    [SerializeField]
    protected string animatorBoolPickedUp = "pickedUp";

    [Tooltip("We play one of these sound effects when a star is picked up.")]
    [SerializeField]
    protected AudioClip[] pickUpSounds;
    
    public const string STAR_COUNT_KEY_PREFIX = "starCount.";

    public static int GetMaximumStarCount(int level)
    {
        // The key joins the prefix and the level index, as in starCount.3, and a level with no
        // saved value reads as 0.
        return PlayerPrefs.GetInt(STAR_COUNT_KEY_PREFIX + level, 0);
    }

    public static void SetMaximumStarCount(int level, int val)
    {
        PlayerPrefs.SetInt(STAR_COUNT_KEY_PREFIX + level, val);
    }
    
    public static int CurrentStarCount { get; protected set; }

    public static void ScoreCurrentStars()
    {
        int level = World.Instance.CurrentLevelIndex;

        // Keeping the larger value means a worse run never lowers the saved best.
        SetMaximumStarCount(level, Mathf.Max(GetMaximumStarCount(level), CurrentStarCount));
    }

    public void Start()
    {
        // Each star resets the shared count in its own Start, so a reloaded level counts from zero
        // again.
        CurrentStarCount = 0;
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        if(WasPickedUp)
        {
            return; // You can only pick me up once.
        }

        KnightController knight = coll.GetComponent<KnightController>();
        if(knight != null)
        {
            // You picked me up!
            WasPickedUp = true;
            animator.SetBool(animatorBoolPickedUp, true);

            // The count is static, so it is shared by every star in the scene.
            ++CurrentStarCount;

            Sounds.Play(pickUpSounds);

            knight.PickUpStar();
        }
    }
}
