using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Utility;
using Play;
using Sound;
using UnityEngine;
using Xunit;

// The engine stand-in's world is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly StringWriter console = new StringWriter();

    // Each test is a fresh start of the program: no objects, statics or saved settings left.
    public GameTests()
    {
        Engine.Reset();
        // Const fields are skipped because SetValue on them fails. Readonly fields are skipped
        // too, so they keep their values. Setting null resets value-type statics to their default,
        // so an int becomes 0. This drops singletons such as Player.Instance before Host.Start
        // builds new ones.
        foreach (FieldInfo f in typeof(Player).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (!f.IsLiteral && !f.IsInitOnly)
            {
                f.SetValue(null, null);
            }
        }
        // File.Delete does not throw when the file is missing. The settings tests later read this
        // same file back.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        Application.isEditor = false;
        // The console is captured so that Plays can count the "play" lines written while the test
        // runs.
        Console.SetOut(console);
        Host.Start();
    }

    void Run(params string[] commands) => Array.ForEach(commands, Host.Run);
    int Count(string name) => Host.Live(name).Length;
    /// <summary>
    /// This is true only for exactly one live object, so both none and two give false.
    /// </summary>
    bool Shown(string name) => Count(name) == 1;
    string Track => MusicController.Current.ActiveTrack.clip.name;
    /// <summary>
    /// Lines are trimmed, so a trailing carriage return still matches. The count covers everything
    /// printed since the constructor.
    /// </summary>
    int Plays(string clip) => console.ToString().Split('\n').Count(l => l.Trim() == "play " + clip);

    void StartGame() => Run("wait 0.1", "LeftControl", "wait 0.2");

    // With the editor's Space every live enemy dies; fire starts the next level.
    void NextLevel() => Run("wait 1", "Space", "wait 3.1", "LeftControl");

    [Fact]
    public void StartLoadsTitleScreenWithTitleMusicAndSavesMusicSetting()
    {
        Run("wait 1");
        Assert.True(Shown("TitleScreenEvents"));
        Assert.Equal("Main_Title_NoDrums", Track);
        Assert.Equal(1, Plays("VecWars"));
        Assert.Contains("PlayMusic=1", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
    }

    [Fact]
    public void TitleAlternatesWithHighScoreAndFireStartsGame()
    {
        // Title shows at 9.9 seconds, high score at 10.1 and title again at 20.1, so the two swap
        // every ten seconds.
        Run("wait 9.9");
        Assert.True(Shown("Title") && !Shown("HighScore"));
        Run("wait 0.2");
        Assert.True(!Shown("Title") && Shown("HighScore"));
        Run("wait 10");
        Assert.True(Shown("Title"));
        Run("LeftControl", "wait 0.1");
        Assert.False(Shown("TitleScreenEvents"));
        Assert.True(Shown("GameManager"));
    }

    [Fact]
    public void LevelStartPlacesEightCratesApartAndSpawnsInGroups()
    {
        StartGame();
        Vector3[] crates = Host.Live("Crate").Select(c => c.transform.position).ToArray();
        Assert.Equal(8, crates.Length);
        // Single also counts the crate itself at distance 0, so the check holds only when every
        // other crate is more than 50 units away.
        Assert.All(crates, c => Assert.InRange(Vector3.Distance(c, new Vector3(0, -50, 0)), 50, 200));
        Assert.All(crates, c => Assert.Single(crates, d => Vector3.Distance(c, d) <= 50));
        Assert.Equal((3, 1), (Count("Lander"), Count("Fighter")));
        Run("wait 1");
        Assert.Equal("VecWars_Stage1_Wave1_Full", Track);
        Assert.Equal((3, 1), (Count("Lander"), Count("Fighter")));
    }

    [Fact]
    public void LanderGrabsCrateLosesItAboveAndDropsItWhenShot()
    {
        StartGame();
        Run("wait 1", "aim Fighter", "LeftControl", "wait 11.5");
        // After 11.5 seconds exactly one crate must have a parent, and that parent is the lander
        // carrying it.
        GameObject carried = Host.Live("Crate").Single(c => c.transform.parent != null);
        Assert.Equal("Lander", carried.transform.parent.gameObject.name);
        Assert.True(carried.GetComponent<Rigidbody>().isKinematic);
        // Placing the Target on the carrier makes the next fire hit that lander.
        Host.Live("Target")[0].transform.position = carried.transform.parent.position;
        Run("LeftControl");
        Assert.Null(carried.transform.parent);
        Assert.False(carried.GetComponent<Rigidbody>().isKinematic);
        Run("wait 3");
        Assert.Equal(1, Plays("CrateLost"));
        // Seven of the eight crates are left after the lost crate is counted.
        Assert.Equal(7, GameManager.Instance.LiveCrateCount);
    }

    [Fact]
    public void LaserHitLowersHealthAndShowsSparksOnlyWhileFiringIsOn()
    {
        Run("wait 0.1", "LeftControl");
        Assert.Equal(0, Count("PlayerLaserGroup"));
        Run("wait 1.5", "aim Fighter");
        GameObject fighter = Host.Live("Fighter")[0];
        Run("LeftControl");
        Assert.Equal(0, fighter.GetComponent<HealthTracker>().hitPoints);
        Assert.Equal(1, Count("HitSparks"));
        Assert.Single(Host.Live("PlayerLaserGroup")[0].GetComponentsInChildren<LineRenderer>(), l => l.enabled);
    }

    [Fact]
    public void MissilesFlyOneAtATimeWithinCountAndNewGameExplodesOne()
    {
        StartGame();
        Run("Space", "wait 0.1");
        Assert.Equal(0, Count("Fighter"));
        Run("Space", "Space");
        // After two presses, one missile is in flight and one is left. After the later presses the
        // count is 0, and a new game gives back 3.
        Assert.Equal((1, 1), (Count("PlayerMissile"), PlayerMissileLauncher.Instance.MissilesLeft));
        Application.isEditor = true;
        Run("C", "wait 5.1", "Space", "Space");
        Assert.Equal((1, 0), (Count("PlayerMissile"), PlayerMissileLauncher.Instance.MissilesLeft));
        Run("LeftControl", "wait 0.2");
        Assert.Equal((0, 3), (Count("PlayerMissile"), PlayerMissileLauncher.Instance.MissilesLeft));
    }

    [Fact]
    public void FighterWearsShieldsDownToGameOver()
    {
        StartGame();
        Run("wait 5");
        // Five seconds of fighter attacks take the shields down to 2, and the low-shields sound
        // plays once.
        Assert.Equal(2, Player.Instance.CurrentShields);
        Assert.Equal(1, Plays("ShieldsLow"));
        Run("wait 10");
        Assert.True(Shown("NoMoreHealth") && !Shown("NoMoreCrates"));
        Assert.Equal(1, Plays("GameOver"));
        // Once the game is lost the fighter stops.
        Vector3 position = Host.Live("Fighter")[0].transform.position;
        Run("wait 1");
        Assert.Equal(position, Host.Live("Fighter")[0].transform.position);
    }

    [Fact]
    public void KillingEveryEnemyEndsLevelAndFireStartsNextWithGrants()
    {
        Application.isEditor = true;
        StartGame();
        Run("wait 5", "Space", "wait 1");
        Assert.True(Shown("LevelInterstitial"));
        Assert.Equal("Wave_Victory_Stinger", Track);
        // The counts go from (2, 2) at the interstitial to (3, 3) once the next level starts, so
        // that start grants one shield and one missile.
        Assert.Equal((2, 2), (Player.Instance.CurrentShields, PlayerMissileLauncher.Instance.MissilesLeft));
        Run("LeftControl", "wait 1");
        Assert.False(Shown("LevelInterstitial"));
        Assert.Equal("VecWars_Stage1_Wave2_Full", Track);
        Assert.Equal((3, 3), (Player.Instance.CurrentShields, PlayerMissileLauncher.Instance.MissilesLeft));
    }

    [Fact]
    public void BossLevelSpawnsOnlyBossWhoseDeathEndsLevel()
    {
        Application.isEditor = true;
        StartGame();
        NextLevel();
        NextLevel();
        NextLevel();
        Run("wait 3");
        // StartGame begins level 1, so after three NextLevel calls this is level 4. Five fires are
        // needed to remove its boss.
        Assert.Equal((1, 0, 0), (Count("Boss1"), Count("Lander"), Count("Fighter")));
        Run("aim Boss1", "LeftControl", "LeftControl", "LeftControl", "LeftControl", "LeftControl", "wait 0.1");
        Assert.Equal(0, Count("Boss1"));
        Assert.True(Shown("LevelInterstitial"));
        // The pooled boss of level 8 ends it once: the track fades out before the stinger.
        Run("LeftControl");
        NextLevel();
        NextLevel();
        NextLevel();
        Run("wait 3", "aim Boss1", "LeftControl", "LeftControl", "LeftControl", "LeftControl", "LeftControl");
        // Straight after the kill the stinger has not started yet. One second later it has.
        Assert.NotEqual("Wave_Victory_Stinger", Track);
        Run("wait 1");
        Assert.Equal("Wave_Victory_Stinger", Track);
    }

    [Fact]
    public void LosingEveryCrateEndsGameAndReplayDrawsVariants()
    {
        Application.isEditor = true;
        StartGame();
        Run("C", "wait 1");
        Assert.True(Shown("NoMoreCrates"));
        Assert.Equal("Game_Over_Music", Track);
        Run("wait 4.1");
        Assert.True(Shown("Title"));
        Assert.False(Shown("GameManager"));
        var tracks = new List<string>();
        StartGame();
        // Plays levels 2, 3 and 4 and keeps each level's track. Engine.Reset reseeds Random with
        // 1, so these draws come out the same on every run.
        for (int i = 0; i < 3; i++)
        {
            NextLevel();
            Run("wait 1");
            tracks.Add(Track);
        }
        Assert.Contains(tracks, t => !t.StartsWith("VecWars_Stage1"));
    }

    [Fact]
    public void KillAddsPointsToScoreText()
    {
        StartGame();
        Run("wait 1.5", "aim Fighter", "LeftControl", "aim Lander", "LeftControl");
        Assert.Equal("200", Host.Live("Score")[0].GetComponent<TextMesh>().text);
    }

    [Fact]
    public void MusicFadesRestartsOnlyAndMusicOffIsSaved()
    {
        StartGame();
        Assert.Equal(MusicController.Pitch.Zero, MusicController.Current.CurrentPitch);
        Assert.Equal("Main_Title_NoDrums", Track);
        Run("wait 1");
        Assert.Equal(MusicController.Pitch.Full, MusicController.Current.CurrentPitch);
        Assert.Equal("VecWars_Stage1_Wave1_Full", Track);
        // Asking for the track that is already playing keeps the pitch at Full and logs no second
        // play.
        MusicController.Current.PlayTrack(Track, true, true);
        Assert.Equal((MusicController.Pitch.Full, 1), (MusicController.Current.CurrentPitch, Plays(Track)));
        Run("music off");
        Assert.Equal(MusicController.Pitch.Zero, MusicController.Current.CurrentPitch);
        Assert.Contains("PlayMusic=0", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
    }

    [Fact]
    public void HandSwitchMovesTargetUnderController()
    {
        Run("lefty");
        Transform target = Host.Live("Target")[0].transform;
        Assert.Equal("LeftController", target.parent.gameObject.name);
        // The target sits one unit ahead along the controller's local z axis.
        Assert.Equal(new Vector3(0, 0, 1), target.localPosition);
        Run("righty");
        Assert.Equal("RightController", target.parent.gameObject.name);
    }

    [Fact]
    public void LineWidthFollowsCameraDistanceAndBlinkerAlphaWraps()
    {
        StartGame();
        GameObject sign = Host.Live("DefendCrates")[0];
        LineRenderer line = sign.GetComponentInChildren<LineRenderer>();
        // For example, a sign 100 units from the camera gets a start width of 0.25. The check is
        // to four decimal places.
        Assert.Equal(0.0025f * Vector3.Distance(Camera.main.transform.position, sign.transform.position), line.startWidth, 4);
        float alpha = line.startColor.a;
        Run("wait 0.1");
        Assert.Equal(alpha - 0.1f, line.endColor.a, 3);
        Run("wait 0.9");
        // After a further 0.9 seconds the start alpha is above the earlier value again, which
        // shows that it wrapped instead of going on falling.
        Assert.True(line.startColor.a > alpha - 0.1f);
    }

    [Fact]
    public void LevelRules()
    {
        Application.isEditor = true;
        StartGame();
        // Past level 4 the rows cycle with a random variant.
        Assert.Contains(MusicController.Current.SelectLevelTrack(false, 7), new[] { "VecWars_Stage1_Wave3_Full", "VecWars_Stage2_Wave3_Full", "VecWars_Stage3_Wave3_Full" });
        // Level 5 refills the field with reset crates.
        HealthTracker crate = Host.Live("Crate")[0].GetComponent<HealthTracker>();
        // One point of damage removes a crate, leaving 7. Four NextLevel calls reach level 5,
        // which brings back all 8 crates with their hit points reset to 1.
        crate.ApplyDamage(1);
        Assert.Equal(7, GameManager.Instance.LiveCrateCount);
        for (int i = 0; i < 4; i++)
        {
            NextLevel();
        }
        Assert.Equal((8, 8), (GameManager.Instance.LiveCrateCount, Count("Crate")));
        Assert.Equal(1, crate.hitPoints);
        // With every crate taken there is none to target.
        Host.Live("Crate").ToList().ForEach(c => c.GetComponent<Crate>().targetedLander = c);
        Assert.Null(GameManager.Instance.GetUntargetedCrate());
        // Out of health is reported once.
        Player.Instance.Health.ApplyDamage(3);
        // The second hit lands after health has already run out, yet GameOver must still be logged
        // only once.
        Player.Instance.Health.ApplyDamage(1);
        Assert.Equal(1, Plays("GameOver"));
    }
}
