/*
 * Runs one level scene. It places the spawned player and knight, keeps the listed transforms
 * depth-sorted by their y position, and records at most one outcome, a win or a loss. If the scene
 * starts without the World and Game objects, Start saves the scene's level number and loads the
 * bootstrapper scene instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    public bool WasWon { get; protected set; }
    public bool WasLost { get; protected set; }

    [Tooltip("Points to the player's start location, they will be spawned here. " +
        "For convenience it's destroyed later.")]
    [SerializeField]
    protected Transform playerStartLocation;

    [Tooltip("Points to the knight's start location, they will be spawned here. " +
        "For convenience it's destroyed later.")]
    [SerializeField]
    protected Transform knightStartLocation;

    [Tooltip("Z sorts all of its children by their Y position divided by this. If it's " +
        "negative or 0, won't z sort.")]
    [SerializeField]
    protected float zSortDivisor = 10;

    [Tooltip("We will Z sort every transform that you pass in here.")]
    [SerializeField]
    protected List<Transform> zSortedTransforms;

    protected Dictionary<Transform, float> initialZs;

    protected PlayerController player;
    protected KnightController knight;
    
	public void Awake()
	{
        initialZs = new Dictionary<Transform, float>();
	}

    public void Start()
    {
        if(World.Instance == null || Game.Instance == null)
        {            
            string levelName = SceneLoader.GetLoadedSceneName();
            try
            {
                // Takes the text after the "Level" prefix, so a scene named Level7 stores 7. If
                // that text is not a number, the exception is logged and the bootstrapper scene
                // still loads.
                World.LevelToLoad = Int32.Parse(levelName.Substring("Level".Length));
            }
            catch(Exception e)
            {
                Debug.LogWarning("Name your scenes right yo. need to start with 'Level'.\n" + e);
            }

            // For convenience.
            SceneLoader.LoadScene("BootstrapperScene");
        }
    }

    public void Initialize(PlayerController newPlayer, KnightController newKnight)
    {
        player = newPlayer;
        knight = newKnight;

        Vector3 playerPos = playerStartLocation.transform.position;
        // The spawned object keeps its own z; only x and y come from the marker.
        playerPos.z = player.transform.position.z;
        player.transform.position = playerPos;

        Vector3 knightPos = knightStartLocation.transform.position;
        knightPos.z = knight.transform.position.z;
        knight.transform.position = knightPos;

        zSortedTransforms.Add(player.transform);
        zSortedTransforms.Add(knight.transform);

        // The markers are destroyed only after their positions have been copied.
        Destroy(playerStartLocation.gameObject);
        Destroy(knightStartLocation.gameObject);

        FindObjectOfType<GameCamera>().target = player.transform;
    }

    public void LateUpdate()
    {
        // A divisor of zero or less turns sorting off, which also keeps the division below from
        // running with zero.
        if(zSortDivisor <= 0)
        {
            return;
        }

        foreach(Transform sorted in zSortedTransforms)
        {
            // Destroyed transforms stay in the list and are passed over.
            if(!sorted)
            {
                continue;
            }

            // Each transform keeps the z it had when first sorted, plus its y scaled down.
            if(!initialZs.ContainsKey(sorted))
            {
                // For example, a first-seen z of 0 and a y of 30 with a divisor of 10 give a z of
                // 3. At a y of 5 the z becomes 0.5.
                initialZs[sorted] = sorted.position.z;
            }

            Vector3 pos = sorted.position;
            pos.z = initialZs[sorted] + pos.y / zSortDivisor;
            sorted.position = pos;
        }
    }

    public void Win()
    {
        // Whichever of Win or Lose runs first settles the level; any later call to either one
        // returns here.
        if(WasWon || WasLost)
        {
            return;
        }

        WasWon = true;

        player.Win();
        knight.Win();
        
        // Stars are scored only on a win, so a lost attempt never updates the saved best.
        Star.ScoreCurrentStars();

        Sounds.Play(World.Instance.WinSounds);
    }

    public void Lose()
    {
        if(WasWon || WasLost)
        {
            return;
        }

        // Lose only calls into the player, and only if the player object still exists.
        if(player)
        {
            player.Lose();
        }
        WasLost = true;
        
        Sounds.Play(World.Instance.LoseSounds);
    }
}
