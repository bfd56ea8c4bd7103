/*
 * Each test starts the game with Boot or Load, sometimes moves objects by hand to set up one case,
 * and then steps frames with chosen keys held. Afterwards it checks positions, component state,
 * saved values and the printed Output, where sounds appear as "Sound: name" and text changes as
 * "Text on path: value". Later frames build on the state that earlier steps in the same test left
 * behind.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>One test for each of the game's jobs, played through the example's scenes.</summary>
public class JobTests : Play
{
    [Fact]
    public void BootSpawnsThePlayerAndTheKnightAtTheirMarkers()
    {
        Boot(0);

        // The third argument of Assert.Equal is the number of decimal places compared, so each
        // spawn position must match to three places.
        Assert.Equal(-8, Player.position.x, 3);
        Assert.Equal(-6, Player.position.y, 3);
        Assert.Equal(-8, Knight.position.x, 3);
        Assert.Equal(0, Knight.position.y, 3);
        // Assert.Same needs the camera's target to be the very Transform of the player, not just
        // one at the same place.
        Assert.Same(Player, Find<GameCamera>().target);
        Assert.Contains("Sound: Music", Output);
        Assert.Contains("Text on GameUI/IntroText: Trial 1 of 2", Output);
    }

    [Fact]
    public void HeldKeySpeedsThePlayerUpAndFrictionSlowsHimDown()
    {
        Boot(0);
        var mover = Player.GetComponent<Mover>();

        Frames(30, KeyCode.A);
        // After thirty frames with A held, the speed must be 4 to two places. The negative x scale
        // shows that the player turned to face left.
        Assert.Equal(4, mover.Velocity.magnitude, 2);
        Assert.True(Player.localScale.x < 0);
        Assert.Contains("Sound: Footstep", Output);

        Frames(30);
        // With no key held for another thirty frames, friction must bring the speed below 1 but
        // not yet under 0.1.
        Assert.InRange(mover.Velocity.magnitude, 0.1f, 1f);

        // Setting the player onto the obstacle's position makes the two overlap at once, so one
        // frame is enough for a new contact and its bump sound.
        Player.position = Named("Obstacle").transform.position;
        Frames(1);
        Assert.Contains("Sound: Bump", Output);
    }

    [Fact]
    public void SpacePicksUpARuneAttractionFirstAndReleasingDropsItAtThePlayer()
    {
        Boot(0);
        var attraction = Named("AttractionRune");
        // The repulsion rune is nearer, but attraction runes come first.
        Player.position = new Vector3(-5.4f, -6, 0);

        // One frame with Space held picks up the attraction rune, which is hidden while it is
        // carried, and leaves the repulsion rune where it was.
        Frames(1, KeyCode.Space);
        Assert.False(attraction.activeSelf);
        Assert.True(Named("RepulsionRune").activeSelf);

        // The runes are carried upward for twenty frames. The next frame without Space is the
        // release, because Input.GetKeyUp is true only when a key was held in the frame before and
        // not now.
        Frames(20, KeyCode.W, KeyCode.Space);
        Frames(1);
        Assert.True(attraction.activeSelf);
        Assert.True(Vector2.Distance(attraction.transform.position, Player.position) < 0.2f);
    }

    [Fact]
    public void TheKnightWalksAtHisSpeedAndSaysHisIntroLinesOnLevel0()
    {
        Boot(0);

        // Sixty frames take the knight from his start at x = -8 to -6.5 (to one decimal), with y
        // still 0, so he walks straight to the right.
        Frames(60);
        Assert.Equal(-6.5f, Knight.position.x, 1);
        Assert.Equal(0, Knight.position.y, 3);

        Frames(300);
        string[] intro = { "Squire! Stay close to me.", "We must find the wise woman.", "I walk on and cannot stop. Lead me.", "Carry the runes with Space to guide me." };
        // IndexOf gives -1 for a line that was never printed. Comparing the list with its sorted
        // copy checks that the lines came in the order given.
        var positions = intro.Select(line => Output.IndexOf("Bubble/Text: " + line)).ToList();
        Assert.DoesNotContain(-1, positions);
        Assert.Equal(positions.OrderBy(p => p), positions);
    }

    [Theory]
    [InlineData("AttractionRune", 3, 1)]
    [InlineData("RepulsionRune", 3, -1)]
    [InlineData("Obstacle", 0.5f, -1)]
    public void RunesAboveTheKnightPullOrPushHimAndObstaclesTurnHim(string name, float above, int side)
    {
        // Each case puts the object 2 to the right of the knight and the given height above him.
        // Multiplying by side turns the check into y above 0.1 for attraction and y below -0.1 for
        // repulsion or the obstacle.
        Boot(0);
        Named(name).transform.position = Knight.position + new Vector3(2, above, 0);

        Frames(90);
        Assert.True(Knight.position.y * side > 0.1f);
    }

    [Fact]
    public void AStopRuneHaltsTheKnight()
    {
        Boot(0);
        Frames(1);
        // The stop rune is placed on the knight after one frame. His x is recorded then and must
        // not change over the next sixty frames.
        Named("StopRune").transform.position = Knight.position;
        var halted = Knight.position;

        Frames(60);
        Assert.Equal(halted.x, Knight.position.x, 3);
    }

    [Fact]
    public void APatrollingEnemyLoopsThroughItsPointsAndChasesOnlyNearItsPath()
    {
        Boot(0);
        var enemy = Named("PatrollingEnemy").transform;
        float lowest = 0, highest = 0;
        for (int i = 0; i < 600; i++)
        {
            Frames(1);
            // highest keeps the first time x passes 1.7, and lowest keeps the latest time x is
            // below -1.7 after that. So lowest > highest > 0 holds only if the enemy reached the
            // right end and later came back past the left one.
            if (enemy.position.x > 1.7f && highest == 0) highest = Time.time;
            if (enemy.position.x < -1.7f && highest > 0) lowest = Time.time;
        }
        Assert.True(lowest > highest && highest > 0);

        // A rune within its reach draws it off the path, but no farther than its cutoff.
        enemy.GetComponent<PatrollingEnemyController>().Set("attractCutoff", 1);
        // The rune sits straight above the enemy at y = -1.4. The highest y the enemy reaches in
        // 300 frames must stay between -3.2 and -2, so it rises toward the rune without getting
        // near it.
        Named("AttractionRune").transform.position = new Vector3(enemy.position.x, -1.4f, 0);
        float top = enemy.position.y;
        for (int i = 0; i < 300; i++)
        {
            Frames(1);
            top = Mathf.Max(top, enemy.position.y);
        }
        Assert.InRange(top, -3.2f, -2f);
    }

    [Fact]
    public void AStationaryEnemyChasesAnAttractorThenGoesHome()
    {
        Boot(0);
        var enemy = Named("StationaryEnemy").transform;
        var rune = Named("AttractionRune");
        rune.transform.position = new Vector3(4, 2, 0);

        // The rune at (4, 2) lies below the enemy's home, so a y under 3.5 after sixty frames
        // shows that the enemy left home to chase it.
        Frames(60);
        Assert.True(enemy.position.y < 3.5f);

        rune.SetActive(false);
        // nearest starts at 9 as an upper bound and keeps the smallest distance to (4, 4) seen
        // after the rune is hidden. Under 0.25 means the enemy got back home.
        float nearest = 9;
        for (int i = 0; i < 120; i++)
        {
            Frames(1);
            nearest = Mathf.Min(nearest, Vector2.Distance(enemy.position, new Vector2(4, 4)));
        }
        Assert.True(nearest < 0.25f);
    }

    [Fact]
    public void EnemyContactHurtsTheKnightAndHisDeathLosesTheLevel()
    {
        Boot(0);
        Frames(1);
        var destructible = Find<KnightController>().GetComponent<Destructible>();

        // The first hit leaves the knight with 1 hit point. A second enemy on him one frame later
        // must not yet make him die.
        Named("PatrollingEnemy").transform.position = Knight.position;
        Frames(1);
        Assert.Equal(1, destructible.HitPoints);
        Assert.Contains("Sound: KnightHurt", Output);

        Named("StationaryEnemy").transform.position = Knight.position;
        Frames(1);
        Assert.False(destructible.IsDying);

        // D is held through these seventy frames, so the zero velocity at the end shows that the
        // player's movement is stopped after the loss, not just at rest.
        Frames(70, KeyCode.D);
        Assert.True(destructible.IsDying);
        Assert.True(Find<Level>().WasLost);
        Assert.True(Named("GameUI").GetComponent<Animator>().GetBool("lost"));
        Assert.Equal(Vector2.zero, Find<PlayerController>().GetComponent<Mover>().Velocity);
        Assert.Contains("I have fallen...", Output);
        Assert.Contains("Sound: LoseDrone", Output);
        Assert.Contains("Sound: KnightDeath", Output);
    }

    [Fact]
    public void TheKnightPicksUpStarsAndAWinSavesTheBestCountAndShowsThem()
    {
        Boot(0);

        // Seven hundred sixty frames of walking let the knight pick up all three stars of level 0.
        // The best count, 3, is then saved and shown on the third star's UI.
        Frames(760);
        Assert.Equal(3, Star.GetMaximumStarCount(0));
        Assert.Contains("star!", Output);
        Assert.True(Named("StarUI3").GetComponent<Animator>().GetBool("showing"));
        Assert.True(Named("StarUI3").GetComponent<Animator>().GetBool("gotStar"));
    }

    [Fact]
    public void WinningShowsTheOverlayAndNextUnlocksAndLoadsTheNextLevel()
    {
        Boot(0);
        Knight.position = Named("WinArea").transform.position;

        Frames(200);
        Assert.True(Find<Level>().WasWon);
        Assert.True(Named("GameUI").GetComponent<Animator>().GetBool("won"));
        Assert.Contains("We found her!", Output);
        Assert.Contains("We made it!", Output);
        Assert.Contains("Sound: WinFanfare", Output);

        // SendMessage calls GoToNextLevel on each script of GameUI that has a method of that name.
        Named("GameUI").SendMessage("GoToNextLevel");
        Frames(40);
        // Winning level 0 unlocks level 1, which is then the loaded scene and announces itself as
        // the second of two trials.
        Assert.Equal(1, World.MaximumUnlockedLevel);
        Assert.Equal("Level1", SceneLoader.GetLoadedSceneName());
        Assert.Contains("Trial 2 of 2", Output);
    }

    [Fact]
    public void RestartLoadsTheCurrentLevelAgain()
    {
        Boot(1);
        var first = Find<Level>();
        Frames(120);

        Named("GameUI").SendMessage("RestartLevel");
        Frames(40);
        // Object's == operator treats a destroyed object as null, so this holds once the first
        // Level has been torn down by the reload.
        Assert.True(first == null);
        Assert.Equal("Level1", SceneLoader.GetLoadedSceneName());
        // After the reload the knight is back near his start, although he had walked for 120
        // frames before it.
        Assert.True(Knight.position.x < -7.5f);
    }

    [Fact]
    public void LevelSelectShowsTheLevelsAndStartsAnUnlockedOneThroughTheBootstrapper()
    {
        // Two saved stars for level 0 should show two full stars and an empty third. Named gives
        // null for Full3, since no object has that name.
        Star.SetMaximumStarCount(0, 2);
        World.LevelToLoad = 1;
        Load("LevelSelectScene");

        Assert.Contains("Text on LevelButton1/Number: 1", Output);
        Assert.Contains("Text on LevelButton2/Number: ?", Output);
        Assert.NotNull(Named("Full2"));
        Assert.Null(Named("Full3"));
        Assert.NotNull(Named("Empty3"));

        // Level buttons count from 1, so LevelButton2 stands for level 1. That level is shown
        // locked with "?", and after two frames the scene must not have changed.
        Named("LevelButton2").SendMessage("LoadLevel");
        Frames(2);
        Assert.Equal("LevelSelectScene", SceneLoader.GetLoadedSceneName());

        // LevelButton1 stands for level 0, which is unlocked, so pressing it leads through the
        // bootstrapper into Level0.
        Named("LevelButton1").SendMessage("LoadLevel");
        Frames(40);
        Assert.Equal("Level0", SceneLoader.GetLoadedSceneName());
    }

    [Fact]
    public void GameUIsLevelSelectStopsTheMusicAndLoadsTheLevelSelect()
    {
        Boot(0);
        var music = MusicController.Instance.GetComponent<AudioSource>();

        Named("GameUI").SendMessage("GoToLevelSelect");
        Frames(70);
        Assert.False(music.isPlaying);
        Assert.Equal("LevelSelectScene", SceneLoader.GetLoadedSceneName());
    }

    [Fact]
    public void ALevelSceneOpenedFirstBootsTheGameAtThatLevel()
    {
        Load("Level1");
        Frames(40);

        // Opening Level1 first must record level 1 as the one to load, so the game boots into it.
        Assert.Equal(1, World.LevelToLoad);
        Assert.NotNull(Find<KnightController>());
        Assert.Contains("Trial 2 of 2", Output);
    }

    class Recorder : SceneLoader.Listener
    {
        public string steps = "";

        /// <summary>
        /// Records the scene still loaded when the fade-out ends.
        /// </summary>
        public void LoadingFadedOut() { steps += "out " + SceneLoader.GetLoadedSceneName() + ", "; }

        /// <summary>
        /// Records whether the new scene's LoadSceneOnStart already exists when loading completes.
        /// </summary>
        public void LoadingCompleted() { steps += "completed " + (FindObjectOfType<LoadSceneOnStart>() != null) + ", "; }

        public void LoadingFadedIn() { steps += "in"; }

        /// <summary>
        /// Object.FindObjectOfType returns the first matching component on an active object, or
        /// null.
        /// </summary>
        static T FindObjectOfType<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    }

    [Fact]
    public void SceneLoaderFadesOutLoadsAndFadesInTellingItsListeners()
    {
        Load("BootstrapperScene");
        var recorder = new Recorder();
        SceneLoader.Instance.AddListener(recorder);
        // Ninety frames let the first boot finish, and the steps it caused are then cleared.
        Frames(90);
        recorder.steps = "";

        SceneLoader.LoadScene("WonGameScene");
        Frames(25);
        // Twenty-five frames are still inside the fade-out, so no listener has been called yet.
        Assert.Equal("", recorder.steps);
        Frames(45);
        // By seventy frames all three calls came in order: fade-out while Level0 was loaded,
        // completion with WonGameScene's objects present, then fade-in.
        Assert.Equal("out Level0, completed True, in", recorder.steps);

        // WonGameScene's LoadSceneOnStart goes back to the level select.
        Frames(35);
        Assert.Equal("LevelSelectScene", SceneLoader.GetLoadedSceneName());
        Assert.Contains("Sound: Victory", Output);
    }

    [Fact]
    public void MusicCrossFadesPlaysOnceAndFadesOutOnStopAtTheSavedVolume()
    {
        PlayerPrefs.SetFloat(MusicController.MUSIC_VOLUME_PERCENT_KEY, 50);
        var musicObject = new GameObject("Music");
        var source = musicObject.AddComponent<AudioSource>();
        var music = musicObject.AddComponent<MusicController>();
        AudioClip first = new AudioClip("First"), second = new AudioClip("Second");

        music.Play(first);
        Frames(30);
        // The saved 50 is a percent, so the full volume is 0.5.
        Assert.Equal(0.5f, source.volume, 2);

        music.Play(second);
        Frames(15);
        Assert.Same(first, source.clip);
        // Halfway through the crossfade the first clip still plays, turned down to between 0.1 and
        // 0.4. After 31 frames the second clip has taken its place.
        Assert.InRange(source.volume, 0.1f, 0.4f);
        Frames(16);
        Assert.Same(second, source.clip);
        Frames(30);
        Assert.Equal(0.5f, source.volume, 2);
        Assert.True(source.loop);

        music.PlayOnce(first, 0);
        Assert.False(source.loop);
        Assert.Same(first, source.clip);

        music.Stop();
        // After Stop, 31 frames let the fade-out end with the source stopped.
        Frames(31);
        Assert.False(source.isPlaying);

        // Stop during a crossfade drops the clip it was fading to.
        music.Play(first, 0);
        music.Play(second);
        Frames(10);
        music.Stop();
        Frames(31);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void AmbientSoundsPlayAtIntervalsUntilStoppedAndPlaySoundPlaysOneClip()
    {
        var ambient = new GameObject("Ambient");
        ambient.AddComponent<AudioSource>();
        var player = ambient.AddComponent<AmbientAudioPlayer>().Set("sounds", new[] { new AudioClip("Drip") });

        Frames(185);
        // Splitting by the clip text gives one more piece than there are plays, so Length - 1
        // counts them: three in 185 frames. The count must stay at 3 after StopPlayingSounds.
        Assert.Equal(3, Output.Split("Sound: Drip").Length - 1);
        player.StopPlayingSounds();
        Frames(120);
        Assert.Equal(3, Output.Split("Sound: Drip").Length - 1);

        // Loading WonGameScene plays its victory sound once.
        Load("WonGameScene");
        Assert.Contains("Sound: Victory", Output);
    }

    [Fact]
    public void ATooltipShowsWhenThePlayerWalksIn()
    {
        Boot(0);
        Assert.DoesNotContain("Walk with WASD", Output);

        Frames(20, KeyCode.D);
        // The tooltip's text appears only after the player has walked right for twenty frames.
        Assert.Contains("Text on Tooltip/Bubble/Text: Walk with WASD or the arrows.", Output);
    }

    [Fact]
    public void LevelSortsZByYEveryFramePassingOverDestroyedTransforms()
    {
        Boot(0);
        // Destroy is queued, so Star1 is gone by the next frame, and the sort must not fail on its
        // transform.
        Object.Destroy(Named("Star1"));
        Frames(1);
        // The sort sets z to y / 10. With the player at y = -6 that gives -0.6, and after the move
        // to y = -3 it gives -0.3.
        Assert.Equal(-0.6f, Player.position.z, 3);

        Player.position = new Vector3(-8, -3, Player.position.z);
        Frames(1);
        Assert.Equal(-0.3f, Player.position.z, 3);
        Assert.Equal(Knight.position.y / 10, Knight.position.z, 3);
    }

    [Fact]
    public void AVoiceBubblesTextIsNotMirroredWhenItsSpeakerFacesLeft()
    {
        Boot(0);
        var text = Player.GetComponentsInChildren<TextMeshPro>()[0].transform;

        // Facing left turns the player's own x scale negative, so the text's negative local x
        // scale undoes that flip. Facing right again makes both positive.
        Frames(30, KeyCode.A);
        Assert.True(text.localScale.x < 0);

        Frames(30, KeyCode.D);
        Assert.True(text.localScale.x > 0);
    }
}
