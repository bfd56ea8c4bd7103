using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes behind a fade: it fades out, loads, then fades in, and tells each of its listeners
/// at each step. A single instance lives in the bootstrapper for the whole run.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public interface Listener
    {
        void LoadingFadedOut();
        void LoadingCompleted();
        void LoadingFadedIn();
    }

    protected enum LoadingStep
    {
        None,
        FadingOut,
        Loading,
        FadingIn
    }

    public static SceneLoader Instance { get; private set; }

    [Tooltip("How long it takes to fade out before a load, and to fade in after it.")]
    [SerializeField]
    protected float fadeTime = 0.5f;

    protected List<Listener> listeners = new List<Listener>();
    protected LoadingStep step = LoadingStep.None;
    protected string nextSceneToLoad;
    protected float stepStartTime;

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

    public void AddListener(Listener listener)
    {
        listeners.Add(listener);
    }

    /// <summary>
    /// Without a SceneLoader, as in the level select scene, the scene loads at once with no fade. A
    /// load asked for while another one runs begins once that one has faded in.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        if(Instance == null)
        {
            SceneManager.LoadScene(sceneName);
            return;
        }

        Instance.nextSceneToLoad = sceneName;
        if(Instance.step == LoadingStep.None)
        {
            Instance.BeginStep(LoadingStep.FadingOut);
        }
    }

    public static string GetLoadedSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public void Update()
    {
        switch(step)
        {
        case LoadingStep.FadingOut:
            if(Time.time - stepStartTime >= fadeTime)
            {
                foreach(Listener listener in listeners)
                {
                    listener.LoadingFadedOut();
                }
                SceneManager.LoadScene(nextSceneToLoad);
                nextSceneToLoad = null;
                BeginStep(LoadingStep.Loading);
            }
            break;
        case LoadingStep.Loading:
            // The load takes effect at the start of the frame after it was asked for, so the new
            // scene's objects exist by now.
            foreach(Listener listener in listeners)
            {
                listener.LoadingCompleted();
            }
            BeginStep(LoadingStep.FadingIn);
            break;
        case LoadingStep.FadingIn:
            if(Time.time - stepStartTime >= fadeTime)
            {
                BeginStep(LoadingStep.None);
                foreach(Listener listener in listeners)
                {
                    listener.LoadingFadedIn();
                }
                if(nextSceneToLoad != null)
                {
                    BeginStep(LoadingStep.FadingOut);
                }
            }
            break;
        }
    }

    protected void BeginStep(LoadingStep nextStep)
    {
        step = nextStep;
        stepStartTime = Time.time;
    }
}
