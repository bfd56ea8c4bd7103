/*
 * Checks game rules one scenario at a time: each test either builds a small scene with Build or
 * boots a level through Boot, advances it with Frames, then asserts on component state or on what
 * was printed to the console. Play's constructor resets the engine and re-registers the example
 * scenes before each test, and Play's Dispose restores the console afterwards.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : Play
{
    /// <summary>
    /// Scene objects are created only inside the callback during the load, so anything a test needs
    /// afterwards must be captured from the callback into a local.
    /// </summary>
    static void Build(Action build)
    {
        Engine.AddScene("Test", build);
        Load("Test");
    }

    [Fact]
    public void DestructibleModifiersGuardHitPointsAndDeath()
    {
        Destructible target = null;
        Destructor enemy = null, friend = null;
        // These locals stay null until Load has run the callback, which happens before Build
        // returns.
        Build(() =>
        {
            var o = new GameObject("Target");
            target = o.AddComponent<Destructible>();
            o.AddComponent<DestructibleModifierFaction>().faction = Faction.Player;
            o.AddComponent<DestructibleModifierAnimator>();
            enemy = new GameObject("Enemy").AddComponent<Destructor>();
            enemy.faction = Faction.Enemy;
            friend = new GameObject("Friend").AddComponent<Destructor>();
            friend.faction = Faction.Player;
        });

        // Trace from a start of 100: 30 damage gives 70, the second 30 is blocked by
        // invulnerability, and recovering 10 gives 80.
        enemy.DoDamage(target, 30);
        target.IsInvulnerable = true;
        enemy.DoDamage(target, 30);
        target.RecoverHitPoints(10);
        Assert.Equal(80, target.HitPoints);
        target.IsInvulnerable = false;

        // Recovery is capped: 80 plus 50 would be 130, but the assertion expects 100.
        target.RecoverHitPoints(50);
        Assert.Equal(100, target.HitPoints);

        // The friend shares the target's Player faction, so both the lethal damage and the direct
        // Die call are refused.
        friend.DoDamage(target, 200);
        target.Die(friend);
        Assert.Equal(100, target.HitPoints);
        Assert.False(target.IsDying);

        // With the animator modifier, lethal damage only sets the "dead" flag, and IsDying becomes
        // true only after the MarkReadyForDestroy message and one more frame.
        enemy.DoDamage(target, 200);
        Frames(1);
        Assert.False(target.IsDying);
        Assert.True(target.GetComponent<Animator>().GetBool("dead"));
        target.SendMessage("MarkReadyForDestroy");
        Frames(1);
        Assert.True(target.IsDying);
    }

    [Fact]
    public void OnlyEqualNonZeroFactionsBlockDamage()
    {
        var modifier = new GameObject("Target").AddComponent<DestructibleModifierFaction>();
        var source = new GameObject("Source").AddComponent<Destructor>();
        modifier.faction = Faction.Enemy;

        // A null source can always deal damage, and so can a different faction. Only an equal
        // faction blocks damage, and two None factions do not block it.
        Assert.True(modifier.CanTakeDamageFrom(null));
        Assert.True(modifier.CanTakeDamageFrom(source));
        source.faction = Faction.Player;
        Assert.True(modifier.CanTakeDamageFrom(source));
        source.faction = Faction.Enemy;
        Assert.False(modifier.CanTakeDamageFrom(source));
        modifier.faction = Faction.None;
        source.faction = Faction.None;
        Assert.True(modifier.CanTakeDamageFrom(source));
    }

    [Fact]
    public void WorldDropsLoadsUntilFadedInNeverLowersTheUnlockAndEndsInTheWonScene()
    {
        // The unlock is set above the levels visited here, so the test can check that advancing
        // never lowers it.
        World.MaximumUnlockedLevel = 5;
        Boot(0);

        // This request comes while the boot is still fading in, so it is dropped and Level0 stays
        // loaded.
        World.Instance.LoadLevel(1);
        Frames(100);
        Assert.Equal("Level0", SceneLoader.GetLoadedSceneName());

        // Once the fade-in has finished, advancing from Level0 loads Level1, and the unlock stays
        // at 5 instead of falling to the level reached.
        World.Instance.GoToNextLevel();
        Frames(100);
        Assert.Equal("Level1", SceneLoader.GetLoadedSceneName());
        Assert.Equal(5, World.MaximumUnlockedLevel);

        // The test expects that advancing past Level1 ends in WonGameScene within 35 frames.
        World.Instance.GoToNextLevel();
        Frames(35);
        Assert.Equal("WonGameScene", SceneLoader.GetLoadedSceneName());
    }

    [Fact]
    public void AnUnlockedMaximumOfNineteenOrMoreReadsAsTwentyOne()
    {
        World.MaximumUnlockedLevel = 18;
        Assert.Equal(18, World.MaximumUnlockedLevel);
        // The setter maps 19 and above to 21, while 18 reads back unchanged.
        World.MaximumUnlockedLevel = 19;
        Assert.Equal(21, World.MaximumUnlockedLevel);
    }

    [Theory]
    [InlineData(19, "!")]
    [InlineData(18, "?")]
    public void TheTwentiethButtonHidesItsStarsAndShowsABangOnceNineteenIsUnlocked(int unlocked, string shown)
    {
        // Both cases hide the stars. The label shows "!" when the unlock reads 21 and "?" when it
        // reads 18.
        World.MaximumUnlockedLevel = unlocked;
        GameObject stars = null;
        TextMeshProUGUI text = null;
        Build(() =>
        {
            var button = new GameObject("Button");
            stars = new GameObject("Stars");
            text = button.AddComponent<TextMeshProUGUI>();
            // Set assigns each named field and returns the component, so the three fields can be
            // set in one chain.
            button.AddComponent<LevelStartButton>().Set("levelIndex", 20).Set("starParent", stars).Set("levelNumberText", text);
        });

        Frames(1);
        Assert.Equal(shown, text.text);
        Assert.False(stars.activeSelf);
    }

    [Fact]
    public void TheKnightRotatesThroughHisLeastPlayedLinesAndKeepsHisCooldown()
    {
        Boot(1);
        Frames(1);
        var view = Find<KnightView>();
        // A cooldown of one second, which the later 61 frames must outlast for "Later" to print.
        view.Set("minimumTimeBetweenEmotes", 1);
        var lines = new[] { new KnightView.Emote { text = "Line one" }, new KnightView.Emote { text = "Line two" }, new KnightView.Emote { text = "Line three" } };

        // With the second argument true, all three lines play back to back, and each is printed
        // exactly once, so no line repeats before every line has played.
        for (int i = 0; i < 3; i++) view.PlayEmote(lines, true);
        foreach (var line in lines) Assert.Single(Output.Split('\n'), printed => printed.EndsWith(line.text));

        // This comes right after the rotation, so the cooldown refuses it.
        view.PlayEmote(new KnightView.Emote { text = "Too soon" });
        Frames(61);
        view.PlayEmote(new KnightView.Emote { text = "Later" });
        Assert.DoesNotContain("Too soon", Output);
        Assert.Contains("Later", Output);
    }

    [Fact]
    public void InputPrefersLeftAndUpAndIsSilentWhileNotAllowed()
    {
        var input = new GameObject("Input").AddComponent<InputController>();
        var held = new List<Vector2>();
        var released = new List<Vector2>();
        int interactions = 0;
        input.OnDirectionHeld = held.Add;
        input.OnDirectionUp = released.Add;
        input.OnInteractDown = () => interactions++;
        input.OnInteractUp = () => interactions++;

        // Opposite keys held together resolve to left and up, and each axis is reported as its own
        // vector, horizontal first. The empty next frame releases them, and Space counts once down
        // and once up, giving 2.
        Frames(1, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.Space);
        Frames(1);
        var leftThenUp = new[] { new Vector2(-1, 0), new Vector2(0, 1) };
        Assert.Equal(leftThenUp, held);
        Assert.Equal(leftThenUp, released);
        Assert.Equal(2, interactions);

        // While input is not allowed, a held key adds nothing to the list.
        input.AllowInput = false;
        Frames(1, KeyCode.D);
        Assert.Equal(2, held.Count);
    }

    [Fact]
    public void ThePatrolPathsClosestPointLiesOnItsNearestSegmentClampedToItsEnds()
    {
        var enemy = new GameObject("Enemy").AddComponent<PatrollingEnemyController>();
        var points = new List<Transform>();
        // The path runs (0,0) to (4,0) to (4,4).
        foreach (var p in new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 4, 0) })
        {
            points.Add(new GameObject("Point").transform);
            points[points.Count - 1].position = p;
        }

        // For (2,3), the first segment gives (2,0) at distance 3 and the second gives (4,3) at
        // distance 2, so (4,3) wins. Queries beyond either end clamp to (0,0) or (4,4). A
        // single-point list returns the query point itself.
        Assert.Equal(new Vector2(4, 3), enemy.GetClosestPointFromListOfPoints(points, new Vector2(2, 3)));
        Assert.Equal(new Vector2(0, 0), enemy.GetClosestPointFromListOfPoints(points, new Vector2(-1, -1)));
        Assert.Equal(new Vector2(4, 4), enemy.GetClosestPointFromListOfPoints(points, new Vector2(5, 6)));
        Assert.Equal(new Vector2(7, 7), enemy.GetClosestPointFromListOfPoints(points.GetRange(0, 1), new Vector2(7, 7)));
    }

    [Fact]
    public void MusicFadingOutFadesBackInWhenItsClipIsPlayedAgain()
    {
        var musicObject = new GameObject("Music");
        var source = musicObject.AddComponent<AudioSource>();
        var music = musicObject.AddComponent<MusicController>();
        var clip = new AudioClip("Theme");

        // The clip starts with no fade. Stopping then fades it out, and playing the same clip
        // again before the fade finishes fades it back to full volume within 15 frames.
        music.Play(clip, 0);
        music.Stop();
        Frames(15);
        music.Play(clip);
        Frames(15);
        Assert.True(source.isPlaying);
        Assert.Equal(1, source.volume, 2);

        // Fading back in drops the clip a crossfade was fading to, so a later fade out ends the music.
        music.Play(new AudioClip("Other"));
        Frames(10);
        music.Play(clip);
        Frames(31);
        // A half-second fade-out followed by 31 frames leaves the source stopped.
        music.FadeOut(0.5f);
        Frames(31);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void SoundsPlaysNothingForNoClipsAndPlaysWithoutASource()
    {
        // An empty array, a null array and a null clip all print nothing, while one clip with no
        // source given still prints its name.
        Sounds.Play(new AudioClip[0]);
        Sounds.Play((AudioClip[])null);
        Sounds.Play((AudioClip)null, null);
        Assert.Equal("", Output);

        Sounds.Play(new[] { new AudioClip("Ping") });
        Assert.Equal("Sound: Ping", Output.Trim());
    }

    [Fact]
    public void ALevelWithNoPositiveDivisorLeavesZAlone()
    {
        Boot(0);
        // A divisor of 0 is not positive, so the frame after the player moves leaves its z at 0
        // even though its y is -3.
        Find<Level>().Set("zSortDivisor", 0);

        Player.position = new Vector3(-8, -3, 0);
        Frames(1);
        Assert.Equal(0, Player.position.z);
    }
}
