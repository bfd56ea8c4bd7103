/*
 * A persistent singleton that turns level indices into scene loads and sets up each level once its
 * scene has loaded. LoadLevel records the index being loaded, and that index blocks any further
 * load until SceneLoader reports the fade-in through the Listener callbacks. LoadingCompleted
 * finds the Level, spawns the player and knight from prefabs and hands them over. The highest
 * unlocked level and the level to start at are kept in PlayerPrefs.
 */
using UnityEngine;

public class World : MonoBehaviour, SceneLoader.Listener
{
    public const string MAXIMUM_UNLOCKED_LEVEL_KEY = "maximumUnlockedLevel";

    public const string LEVEL_TO_LOAD_KEY = "levelToLoad";
    
    public Level CurrentLevel { get; protected set; }
    
    public int CurrentLevelIndex { get; protected set; }

    public int LevelCount { get { return levelNames.Length; } }

    public AudioClip[] WinSounds { get { return winSounds; } }
    
    public AudioClip[] LoseSounds { get { return loseSounds; } }

    [Tooltip("These level names must match the scene names exactly. Each scene is " +
        "expected to have a Level in it.")]
    [SerializeField]
    protected string[] levelNames;
    
    [Tooltip("This player gets instantiated in each level from this prefab.")]
    [SerializeField]
    protected PlayerController playerPrefab;

    [Tooltip("This knight gets instantiated in each level from this prefab.")]
    [SerializeField]
    protected KnightController knightPrefab;

    [Tooltip("Background music.")]
    [SerializeField]
    protected AudioClip backgroundMusic;

    [Tooltip("Play this sound when you win.")]
    [SerializeField]
    protected AudioClip[] winSounds;

    [Tooltip("Play this sound when you lose.")]
    [SerializeField]
    protected AudioClip[] loseSounds;

    protected int loadingLevelIndex;

    public static World Instance { get; private set; }

    public void Awake()
    {
        if(Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public static int MaximumUnlockedLevel
    {
        get
        {
            int result = PlayerPrefs.GetInt(MAXIMUM_UNLOCKED_LEVEL_KEY, 0);
            if (result >= 19)
            {
                result = 21;
            }
            return result;
        }
        set { PlayerPrefs.SetInt(MAXIMUM_UNLOCKED_LEVEL_KEY, value); }
    }

    public static int LevelToLoad
    {
        get { return PlayerPrefs.GetInt(LEVEL_TO_LOAD_KEY, 0); }
        set { PlayerPrefs.SetInt(LEVEL_TO_LOAD_KEY, value); }
    }
    
    public void Start()
    {
        // Registering before the first load makes sure that load's callbacks reach this object.
        SceneLoader.Instance.AddListener(this);
        LoadFirstLevel();
    }

    public void LoadFirstLevel()
    {
        MusicController.Instance.Play(backgroundMusic);
        
        // Cleared before the first load so the guard in LoadLevel lets the load through.
        loadingLevelIndex = -1;

        CurrentLevelIndex = LevelToLoad;

        RestartCurrentLevel();
    }

    public void GoToNextLevel()
    {
        // On the last level or beyond it, the game-won scene loads instead, and the unlocked level
        // is not raised.
        if(CurrentLevelIndex >= levelNames.Length - 1)
        {
            SceneLoader.LoadScene("WonGameScene");

            return;
        }

        // For example, with 5 levels and a current index of 1, the next index is 2, and the saved
        // unlocked level becomes at least 2.
        int nextLevelIndex = Mathf.Min(levelNames.Length - 1, CurrentLevelIndex + 1);

        MaximumUnlockedLevel = Mathf.Max(MaximumUnlockedLevel, nextLevelIndex);
        
        LoadLevel(nextLevelIndex);
    }

    public void RestartCurrentLevel()
    {
        LoadLevel(CurrentLevelIndex);
    }

    public void LoadLevel(int levelIndex)
    {
        // A load already in progress makes this return without effect, so restart or next-level
        // requests made during a transition are dropped.
        if(loadingLevelIndex >= 0)
        {
            return;
        }

        if(levelIndex >= levelNames.Length)
        {
            SceneLoader.LoadScene("WonGameScene");
            
            return;
        }
        
        loadingLevelIndex = levelIndex;

        SceneLoader.LoadScene(levelNames[levelIndex]);
        
        // Set only after the load request, so an early return above leaves the current index
        // unchanged.
        CurrentLevelIndex = levelIndex;
    }

    public void LoadingFadedOut()
    { }

    public void LoadingCompleted()
    {
        // The Level is looked up only once loading completes; without one, no player or knight is
        // spawned.
        CurrentLevel = FindObjectOfType<Level>();
        if(CurrentLevel == null)
        {
            Debug.LogWarning("The World loaded something with no Level in it.");
            return;
        }

        PlayerController player = Instantiate(playerPrefab);
        KnightController knight = Instantiate(knightPrefab);

        CurrentLevel.Initialize(player, knight);
    }

    public void LoadingFadedIn()
    {
        // Clearing the index here, after the fade-in, is what allows the next LoadLevel call to
        // proceed.
        loadingLevelIndex = -1;
    }
}
