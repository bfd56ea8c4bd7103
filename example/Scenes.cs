// The game's scenes, built in code in place of Unity's saved scenes, with placeholder clips and sprites.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds every scene and both prefabs in code, sets serialized fields by name through Set, and
/// gives the scene builders to Engine in Register.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Masks below are 1 &lt;&lt; layer, so AttractionLayer gives 1024 and ObstacleLayer 8192.
    /// Level puts rune i on AttractionLayer + i, so the Attraction, Repulsion and Stop layers must
    /// stay consecutive and in that order.
    /// </summary>
    public const int KnightLayer = 8, PlayerLayer = 9, AttractionLayer = 10, RepulsionLayer = 11, StopLayer = 12,
        ObstacleLayer = 13, EnemyLayer = 14;

    /// <summary>
    /// Holds one clip per name for every scene, so the three GameUI button arrays all hold the same
    /// "Click" clip object.
    /// </summary>
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Only stores the builders, and nothing is built until a load names one. Level0 and Level1
    /// share one builder and differ only in their obstacle, guard and patrol positions.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("BootstrapperScene", Bootstrapper);
        Engine.AddScene("Level0", () => Level(new Vector2(0, 4), new Vector2(4, 4), new Vector2(-2, -3.5f), new Vector2(2, -3.5f)));
        Engine.AddScene("Level1", () => Level(new Vector2(-2, 0.9f), new Vector2(9, -5), new Vector2(5, 2.5f), new Vector2(5, 5)));
        Engine.AddScene("LevelSelectScene", LevelSelect);
        Engine.AddScene("WonGameScene", WonGame);
    }

    /// <summary>
    /// Creates the clip the first time a name is asked for and returns the cached one after that,
    /// so equal names give the same object.
    /// </summary>
    static AudioClip Clip(string name)
    {
        if (!clips.ContainsKey(name)) clips[name] = new AudioClip(name);
        return clips[name];
    }

    static AudioClip[] Clips(params string[] names) { return names.Select(Clip).ToArray(); }

    /// <summary>
    /// Sets the parent first and offsets from the parent's position, so Make("Bubble", 0, 1,
    /// speaker) with the speaker at (-8, 0) lands at (-8, 1). With no parent, x and y are world
    /// coordinates at z = 0.
    /// </summary>
    static GameObject Make(string name, float x, float y, GameObject parent = null, int layer = 0)
    {
        var o = new GameObject(name) { layer = layer };
        if (parent != null) o.transform.parent = parent.transform;
        o.transform.position = parent == null ? new Vector3(x, y, 0) : parent.transform.position + new Vector3(x, y, 0);
        return o;
    }

    /// <summary>
    /// Sets both collider fields by name and returns the collider, so a caller can chain more calls
    /// or ignore the result.
    /// </summary>
    static CircleCollider2D Circle(GameObject o, float radius, bool trigger)
    {
        return o.AddComponent<CircleCollider2D>().Set("radius", radius).Set("isTrigger", trigger);
    }

    /// <summary>
    /// Puts the bubble one unit above its speaker, with a Text child at the same spot. The view
    /// gets that text and an Animator on the bubble itself, separate from any animator on the
    /// speaker.
    /// </summary>
    static VoiceBubbleView Bubble(GameObject speaker)
    {
        var bubble = Make("Bubble", 0, 1, speaker);
        var text = Make("Text", 0, 0, bubble).AddComponent<TextMeshPro>();
        return bubble.AddComponent<VoiceBubbleView>().Set("bubbleText", text).Set("animator", bubble.AddComponent<Animator>());
    }

    static void Bootstrapper()
    {
        // The level names are the same strings that Register gives the level scenes, so renaming
        // one means renaming the other.
        new GameObject("World").AddComponent<World>()
            .Set("levelNames", new[] { "Level0", "Level1" })
            .Set("playerPrefab", PlayerPrefab())
            .Set("knightPrefab", KnightPrefab())
            .Set("backgroundMusic", Clip("Music"))
            .Set("winSounds", Clips("WinFanfare"))
            .Set("loseSounds", Clips("LoseDrone"));
        new GameObject("Game").AddComponent<Game>();
        var music = new GameObject("MusicController");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicController>();
        new GameObject("SceneLoader").AddComponent<SceneLoader>();
    }

    /// <summary>
    /// Built with Engine.Prefab, so it stays out of every scene until it is instantiated. Each of
    /// the three masks holds one rune layer (1024, 2048 and 4096), matching the layers Level gives
    /// the runes.
    /// </summary>
    static PlayerController PlayerPrefab()
    {
        var player = Engine.Prefab("Player");
        player.layer = PlayerLayer;
        Circle(player, 0.4f, false);
        var source = player.AddComponent<AudioSource>();
        player.AddComponent<AudioListener>();
        player.AddComponent<Mover>().Set("initialSpeed", 0);
        player.AddComponent<FrictionMoverModifier>().Set("frictionValue", 4);
        // The held rune's sprite sits half a unit above the player.
        var held = Make("HeldRune", 0, 0.5f, player).AddComponent<SpriteRenderer>();
        var view = player.AddComponent<PlayerView>()
            .Set("animator", player.AddComponent<Animator>())
            .Set("voiceBubbleView", Bubble(player))
            .Set("heldObjectSpriteRenderer", held)
            .Set("footstepSounds", Clips("Footstep1", "Footstep2"))
            .Set("footstepAudioSource", source)
            .Set("wallBumpSounds", Clips("Bump"))
            .Set("gotRuneSounds", Clips("RunePickUp"))
            .Set("dropRuneSounds", Clips("RuneDrop"))
            .Set("emotes", new PlayerView.EmoteList { wonLevel = new[] { new PlayerView.Emote { text = "We made it!", audio = Clip("PlayerCheer") } } });
        return player.AddComponent<PlayerController>()
            .Set("view", view).Set("walkSpeed", 30).Set("maxSpeed", 4).Set("pickupRadius", 1)
            .Set("attractionLayerMask", 1 << AttractionLayer)
            .Set("repulsionLayerMask", 1 << RepulsionLayer)
            .Set("stopLayerMask", 1 << StopLayer);
    }

    /// <summary>
    /// Makes emotes with text only, since no audio clip is set.
    /// </summary>
    static KnightView.Emote[] Lines(params string[] texts)
    {
        return texts.Select(t => new KnightView.Emote { text = t }).ToArray();
    }

    /// <summary>
    /// The knight prefab is on layer 8, in the Player faction, with 2 hit points and a Mover
    /// starting at speed 1.5.
    /// </summary>
    static KnightController KnightPrefab()
    {
        var knight = Engine.Prefab("Knight");
        knight.layer = KnightLayer;
        Circle(knight, 0.5f, false);
        knight.AddComponent<AudioSource>();
        knight.AddComponent<Mover>().Set("initialSpeed", 1.5f);
        knight.AddComponent<Destructible>().Set("maximumHitPoints", 2);
        knight.AddComponent<DestructibleModifierFaction>().faction = Faction.Player;
        var sounds = knight.AddComponent<DestructibleModifierSounds>();
        sounds.hurtSounds = Clips("KnightHurt");
        sounds.healSounds = Clips("KnightHeal");
        sounds.deathSounds = Clips("KnightDeath");
        var animator = knight.AddComponent<Animator>();
        // With the Animator shown here, setting "dead" from false to true sends
        // MarkReadyForDestroy to the knight one second later. Setting it to true while it is
        // already true schedules nothing.
        animator.events.Add(new Animator.TimedEvent { parameter = "dead", delay = 1, method = "MarkReadyForDestroy" });
        knight.AddComponent<DestructibleModifierAnimator>();
        var emotes = new KnightView.EmoteList
        {
            introSquire = new KnightView.Emote { text = "Squire! Stay close to me.", audio = Clip("KnightHail") },
            introFindWoman = new KnightView.Emote { text = "We must find the wise woman." },
            introLeadMe = new KnightView.Emote { text = "I walk on and cannot stop. Lead me." },
            introUseRune = new KnightView.Emote { text = "Carry the runes with Space to guide me." },
            attracted = Lines("Something draws me this way.", "I feel a pull."),
            repulsed = Lines("I will not go near that!", "Away from that rune!"),
            stopped = Lines("Something holds me here."),
            wonLevel = new[] { new KnightView.Emote { text = "We found her!", audio = Clip("KnightCheer") } },
            died = new[] { new KnightView.Emote { text = "I have fallen...", audio = Clip("KnightGroan") } },
            gotStar = Lines("A star!", "Another star!"),
        };
        var view = knight.AddComponent<KnightView>()
            .Set("animator", animator)
            .Set("voiceBubbleView", Bubble(knight))
            .Set("emotes", emotes)
            .Set("timeBetweenIntroEmotes", 1.5f);
        // The obstacle layer (1 << 13 = 8192) is used both as the avoided mask and as the mask
        // that blocks attraction and repulsion.
        knight.AddComponent<KnightController>()
            .Set("view", view)
            .Set("attractionLayerMask", 1 << AttractionLayer)
            .Set("repulsionLayerMask", 1 << RepulsionLayer)
            .Set("stoppingLayerMask", 1 << StopLayer)
            .Set("avoidedLayerMask", 1 << ObstacleLayer)
            .Set("blockAttractionAndRepulsionThroughLayerMask", 1 << ObstacleLayer);
        return knight.GetComponent<KnightController>();
    }

    /// <summary>A level: the knight walks right along y = 0 to the win area, with an obstacle, two enemies and
    /// the runes below the path.</summary>
    static void Level(Vector2 obstacle, Vector2 guard, Vector2 patrolFrom, Vector2 patrolTo)
    {
        // The player starts at (-8, -6) and the knight at (-8, 0), on its path along y = 0.
        var playerStart = Make("PlayerStart", -8, -6);
        var knightStart = Make("KnightStart", -8, 0);
        var camera = Make("Camera", -8, -6);
        // Make put the camera at z = 0, so this line moves it back to z = -10 while keeping the
        // player start's x and y.
        camera.transform.position = new Vector3(-8, -6, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<GameCamera>();

        var ui = new GameObject("GameUI");
        var uiAnimator = ui.AddComponent<Animator>();
        var starUIs = new StarUI[3];
        for (int i = 0; i < 3; i++)
        {
            // Each of these events fires a set time after "won" turns true on the shared UI
            // animator, 0.5 s * (i + 1). AnimatorPlayStar1 is sent at 0.5 s, AnimatorPlayStar2 at
            // 1 s and AnimatorPlayStar3 at 1.5 s, all to GameUI's object.
            uiAnimator.events.Add(new Animator.TimedEvent { parameter = "won", delay = 0.5f * (i + 1), method = "AnimatorPlayStar" + (i + 1) });
            var star = Make("StarUI" + (i + 1), 0, 0, ui);
            starUIs[i] = star.AddComponent<StarUI>().Set("starNumber", i + 1).Set("animator", star.AddComponent<Animator>())
                .Set("animatorBoolGotStar", "gotStar").Set("animatorBoolShowing", "showing");
        }
        ui.AddComponent<GameUI>()
            .Set("levelIntroText", Make("IntroText", 0, 0, ui).AddComponent<TextMeshProUGUI>())
            .Set("starUIs", starUIs)
            .Set("animator", uiAnimator)
            .Set("nextLevelButtonSounds", Clips("Click"))
            .Set("restartLevelButtonSounds", Clips("Click"))
            .Set("levelSelectButtonSounds", Clips("Click"));

        // Collects the stars, runes and enemies for Level's zSortedTransforms. The win area,
        // obstacle, tooltip and start points are left out.
        var sorted = new List<Transform>();
        var win = Make("WinArea", 8, 0);
        Circle(win, 1.5f, true);
        win.AddComponent<WinArea>();
        for (int i = 0; i < 3; i++)
        {
            // Places the stars at x = -4, 0 and 4 on the knight's line y = 0, as triggers of
            // radius 0.5.
            var star = Make("Star" + (i + 1), -4 + 4 * i, 0);
            Circle(star, 0.5f, true);
            star.AddComponent<Star>().Set("animator", star.AddComponent<Animator>()).Set("pickUpSounds", Clips("StarChime"));
            sorted.Add(star.transform);
        }
        string[] runes = { "AttractionRune", "RepulsionRune", "StopRune" };
        for (int i = 0; i < 3; i++)
        {
            // Lays the runes in a row at x = -6, -5 and -4, y = -6, on layers 10, 11 and 12 in the
            // order of the names. Each gets a sprite named after it.
            var rune = Make(runes[i], -6 + i, -6, null, AttractionLayer + i);
            Circle(rune, 0.3f, true);
            rune.AddComponent<Rune>().Set("mainSpriteRenderer", rune.AddComponent<SpriteRenderer>().Set("sprite", new Sprite(runes[i] + "Sprite")));
            sorted.Add(rune.transform);
        }
        // The obstacle is a solid circle, not a trigger, on the layer that every blocking mask
        // here uses.
        var block = Make("Obstacle", obstacle.x, obstacle.y, null, ObstacleLayer);
        Circle(block, 0.8f, false);
        // A trigger one unit right of the player start that shows its text in its own bubble.
        var tooltip = Make("Tooltip", -7, -6);
        Circle(tooltip, 0.4f, true);
        tooltip.AddComponent<TooltipArea>().Set("tooltipView", Bubble(tooltip)).Set("text", "Walk with WASD or the arrows.");
        var ambience = Make("Ambience", 0, 0);
        ambience.AddComponent<AudioSource>();
        // Waits from 4 to 8 seconds between sounds.
        ambience.AddComponent<AmbientAudioPlayer>().Set("sounds", Clips("Wind", "Birds"))
            .Set("minimumTimeBetweenSounds", 4).Set("maximumTimeBetweenSounds", 8);

        // The patroller deals 1 damage and begins at PatrolA; in Level0 it moves between (-2,
        // -3.5) and (2, -3.5). Both enemies use the attraction mask (1 << 8) | (1 << 10) = 1280,
        // the knight and attraction-rune layers, and the obstacle layer blocks it.
        var patrol = Enemy("PatrollingEnemy", patrolFrom, 1);
        var view = patrol.AddComponent<CharacterView>().Set("animator", patrol.AddComponent<Animator>());
        patrol.AddComponent<PatrollingEnemyController>()
            .Set("view", view)
            .Set("patrolPoints", new List<Transform> { Make("PatrolA", patrolFrom.x, patrolFrom.y).transform, Make("PatrolB", patrolTo.x, patrolTo.y).transform })
            .Set("reachedPointCutoff", 0.3f).Set("attractCutoff", 2).Set("attractionRadius", 2)
            .Set("accelerationSpeed", 3).Set("maxSpeed", 1.5f)
            .Set("attractionLayerMask", (1 << KnightLayer) | (1 << AttractionLayer))
            .Set("blockAttractionThroughLayerMask", 1 << ObstacleLayer);
        // The stationary enemy deals 2 damage, equal to the knight's maximumHitPoints, and has no
        // view.
        var guardian = Enemy("StationaryEnemy", guard, 2);
        guardian.AddComponent<StationaryEnemyController>()
            .Set("attractionRadius", 2.5f).Set("accelerationSpeed", 3).Set("maxSpeed", 2)
            .Set("attractionLayerMask", (1 << KnightLayer) | (1 << AttractionLayer))
            .Set("blockAttractionThroughLayerMask", 1 << ObstacleLayer);
        sorted.Add(patrol.transform);
        sorted.Add(guardian.transform);

        new GameObject("Level").AddComponent<Level>()
            .Set("playerStartLocation", playerStart.transform)
            .Set("knightStartLocation", knightStart.transform)
            .Set("zSortedTransforms", sorted);
    }

    /// <summary>
    /// Shared enemy setup: a solid circle on layer 14, a Mover at speed 0, and a Destructor in the
    /// Enemy faction, which differs from the knight's Player faction.
    /// </summary>
    static GameObject Enemy(string name, Vector2 at, float damage)
    {
        var enemy = Make(name, at.x, at.y, null, EnemyLayer);
        Circle(enemy, 0.5f, false);
        enemy.AddComponent<Mover>().Set("initialSpeed", 0);
        enemy.AddComponent<Destructor>().Set("damageAmount", damage).faction = Faction.Enemy;
        enemy.AddComponent<DestructorTriggerCollision>();
        return enemy;
    }

    /// <summary>
    /// Builds two buttons, at x = -2 and 2, for level indexes 0 and 1. Each has a Stars row one
    /// unit below with three panel pairs at x offsets -1, 0 and 1, and the empty and full object of
    /// each pair share a spot.
    /// </summary>
    static void LevelSelect()
    {
        for (int level = 0; level < 2; level++)
        {
            var button = Make("LevelButton" + (level + 1), -2 + 4 * level, 0);
            var stars = Make("Stars", 0, -1, button);
            var panels = new LevelStartButton.StarPanel[3];
            for (int i = 0; i < 3; i++)
                panels[i] = new LevelStartButton.StarPanel { empty = Make("Empty" + (i + 1), i - 1, 0, stars), full = Make("Full" + (i + 1), i - 1, 0, stars) };
            button.AddComponent<LevelStartButton>()
                .Set("levelIndex", level)
                .Set("starPanels", panels)
                .Set("starParent", stars)
                .Set("levelNumberText", Make("Number", 0, 0, button).AddComponent<TextMeshProUGUI>());
        }
    }

    /// <summary>
    /// Plays the Victory clip on start and gives LevelSelectScene as the scene for
    /// LoadSceneOnStart.
    /// </summary>
    static void WonGame()
    {
        var won = new GameObject("WonGame");
        won.AddComponent<AudioSource>();
        won.AddComponent<PlaySound>().Set("sounds", Clips("Victory")).Set("playOnStart", true);
        won.AddComponent<LoadSceneOnStart>().scene = "LevelSelectScene";
    }
}
