/*
 * Keeps one Game object alive across scene loads. Its win, loss, next-level and restart calls are
 * forwarded to World.Instance and that world's current level.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game Instance { get; private set; }

    public bool WonLevel
    {
        get
        {
            // Each null check makes the property read false before the World exists or while no
            // level is loaded.
            return World.Instance != null && World.Instance.CurrentLevel != null && World.Instance.CurrentLevel.WasWon;
        }
    }

    public bool LostLevel
    {
        get
        {
            return World.Instance != null && World.Instance.CurrentLevel != null && World.Instance.CurrentLevel.WasLost;
        }
    }
    
    public void Awake()
    {
        // A duplicate, such as one in a reloaded scene, destroys itself and returns before it can
        // replace the instance.
        if(Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public void GoToNextLevel()
    {
        World.Instance.GoToNextLevel();
    }

    public void RestartLevel()
    {
        World.Instance.RestartCurrentLevel();
    }
}
