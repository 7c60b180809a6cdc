/*
 * Builds the Master, Title Screen and Game scenes in code and registers each builder with
 * SceneManager under its scene name. Master holds the player rig, the music, the announcer, the
 * score and the inactive prefabs that are handed to the ObjectPool. Title Screen holds the two
 * title signs, and Game holds the GameManager with its hidden signs. Set fills private serialized
 * fields by reflection, so each component has to be added before its fields are set.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Enemies;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// Builds each scene from the game's classes, as its scene file would hold it, and registers
    /// it with the engine's stand-in. Art is blank: a vector shape is a line under a LineGroup.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Host.Status lists any active object whose name is here, so each name has to match a sign
        /// made below, including the two GameOverReason names.
        /// </summary>
        public static readonly string[] SignNames = { "Title", "HighScore", "DefendCrates", "LevelInterstitial", "NoMoreCrates", "NoMoreHealth" };

        /// <summary>
        /// Host.Start calls this before it loads Master, whose builder this puts in place.
        /// </summary>
        public static void Register()
        {
            SceneManager.builders["Master"] = BuildMaster;
            SceneManager.builders["Title Screen"] = BuildTitleScreen;
            SceneManager.builders["Game"] = BuildGame;
        }

        static void BuildMaster()
        {
            GameObject player = Make("Player", null, Vector3.zero);
            GameObject cameraObj = Make("Camera", player, Vector3.zero);
            cameraObj.AddComponent<Camera>();
            GameObject left = Make("LeftController", player, new Vector3(-0.3f, -0.3f, 0.3f));
            GameObject right = Make("RightController", player, new Vector3(0.3f, -0.3f, 0.3f));
            GameObject target = Make("Target", right, new Vector3(0f, 0f, 1f));
            Make("Billboard", player, new Vector3(0f, -0.5f, 1f)).AddComponent<Billboard>();
            Player p = player.AddComponent<Player>();
            Set(p, "cameraObj", cameraObj);
            Set(p, "target", target);
            // This needs the Player to have brought a HealthTracker along; if GetComponent gave
            // null, Set would throw. The player starts with 3 hit points.
            Set(player.GetComponent<HealthTracker>(), "startingHitPoints", 3);
            HandSwitch hands = player.AddComponent<HandSwitch>();
            Set(hands, "leftController", left);
            Set(hands, "rightController", right);
            Set(hands, "target", target);
            player.AddComponent<PlayerMissileLauncher>().missilePrefab = Prefab("PlayerMissile").AddComponent<PlayerMissile>();

            GameObject music = Make("Music", null, Vector3.zero);
            MusicController musicController = music.AddComponent<MusicController>();
            musicController.audioSource = music.AddComponent<AudioSource>();
            Set(musicController, "_animator", music.AddComponent<Animator>());
            // The wave track names are read from MusicController's private field, so the track
            // list follows whatever that field holds.
            string[][] waveTracks = (string[][])typeof(MusicController).GetField("waveTracks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(musicController);
            // Each name becomes one TrackData whose clip carries that name; Distinct drops a name
            // that is listed in several rows, so no track appears twice.
            musicController.tracks = waveTracks.SelectMany(row => row).Concat(new[] { "Main_Title_NoDrums", "Game_Over_Music", "Wave_Victory_Stinger" })
                .Distinct().Select(n => new TrackData { clip = Clip(n) }).ToList();

            // Clips are made in Announcement order, so clips[(int)announcement] finds the clip
            // named after the announcement, for example CrateLost at index 2.
            Set(Make("Announcer", null, Vector3.zero).AddComponent<AnnouncerController>(), "clips", Enum.GetNames(typeof(Announcement)).Select(Clip).ToArray());
            Make("Score", player, new Vector3(0f, -1f, 2f)).AddComponent<ScoreText>().GetComponent<TextMesh>().text = "0";

            // Layers 9, 10 and 11 are the ones PlayerMissile's mask covers, so crates, landers,
            // fighters and the boss can all be hit. Each radius is 5, except the boss's, which is
            // 20.
            GameObject crate = Shootable("Crate", 11, 5f);
            crate.AddComponent<Rigidbody>();
            Set(crate.AddComponent<Crate>(), "audioSource", Sound(crate, "Crate_Grabbed"));
            Shootable("Lander", 9, 5f).AddComponent<Lander>();
            Shootable("Fighter", 10, 5f).AddComponent<Fighter>();
            GameObject boss = Shootable("Boss1", 10, 20f);
            boss.transform.position = new Vector3(0f, 20f, 150f);
            boss.AddComponent<Boss1>();
            Set(boss.GetComponent<HealthTracker>(), "startingHitPoints", 5);
            GameObject sparks = Prefab("HitSparks");
            sparks.AddComponent<ParticleSystem>();
            GameObject laserGroup = Prefab("PlayerLaserGroup");
            PlayerLasers lasers = laserGroup.AddComponent<PlayerLasers>();
            Set(lasers, "leftLaser", Gun(laserGroup, "LeftGun", -0.3f));
            Set(lasers, "rightLaser", Gun(laserGroup, "RightGun", 0.3f));
            GameObject shieldHit = Prefab("ShieldHitOMG");
            shieldHit.AddComponent<ParticleSystem>();
            Sound(shieldHit, "ShieldHitOMG");
            // GetObjectForType finds a prefab by its name, so these seven names are the types it
            // can clone. Find fetches Lander and Fighter because Shootable's result was not kept
            // for them.
            Set(Make("ObjectPool", null, Vector3.zero).AddComponent<ObjectPool>(), "objectPrefabs", new[] { crate, Find("Lander"), Find("Fighter"), boss, sparks, laserGroup, shieldHit });
        }

        static void BuildTitleScreen()
        {
            TitleScreenEvents events = Make("TitleScreenEvents", null, Vector3.zero).AddComponent<TitleScreenEvents>();
            Set(events, "title", Sign("Title", null));
            Set(events, "highScore", Sign("HighScore", null));
        }

        static void BuildGame()
        {
            GameManager gameManager = Make("GameManager", null, Vector3.zero).AddComponent<GameManager>();
            GameObject interstitial = Sign("LevelInterstitial", null);
            interstitial.AddComponent<LevelInterstitial>();
            interstitial.SetActive(false);
            GameObject gameOver = Make("GameOverText", null, Vector3.zero);
            GameOverText gameOverText = gameOver.AddComponent<GameOverText>();
            // One sign is made per GameOverReason, named after it and in its order. They are
            // parented under GameOverText, so they hide with it.
            gameOverText.texts = Enum.GetNames(typeof(GameOverReason)).Select(n => Sign(n, gameOver)).ToArray();
            gameOver.SetActive(false);
            GameObject defendCrates = Sign("DefendCrates", null);
            defendCrates.AddComponent<Blinker>();
            // All three signs start hidden, so Status lists none of them until they are activated.
            defendCrates.SetActive(false);
            Set(gameManager, "levelInterstitial", interstitial);
            Set(gameManager, "gameOverSign", gameOverText);
            Set(gameManager, "defendCratesSign", defendCrates);
        }

        // Private [SerializeField] fields are set as the engine sets them from a scene.
        static void Set(object component, string field, object value)
        {
            // GetField with NonPublic and Instance finds a private field declared on the
            // component's own type. A wrong name gives null and makes this throw
            // NullReferenceException; a value of the wrong type throws ArgumentException.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }

        static GameObject Make(string name, GameObject parent, Vector3 localPosition)
        {
            GameObject g = new GameObject(name);
            if (parent != null)
            {
                // Parenting before setting the local position makes the offset relative to the
                // parent: Target ends up 1 ahead of RightController, which sits 0.3 right, 0.3
                // down and 0.3 ahead of the player.
                g.transform.parent = parent.transform;
            }
            g.transform.localPosition = localPosition;
            return g;
        }

        static GameObject Find(string name)
        {
            return Engine.objects.First(g => g.name == name);
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        static AudioSource Sound(GameObject g, string clip)
        {
            AudioSource source = g.AddComponent<AudioSource>();
            source.clip = Clip(clip);
            return source;
        }

        static GameObject Sign(string name, GameObject parent)
        {
            // Every sign stands 10 up and 100 ahead of its parent, or of the origin when it has
            // none.
            GameObject g = Make(name, parent, new Vector3(0f, 10f, 100f));
            LineGroup lines = g.AddComponent<LineGroup>();
            lines.initialColor = new Color(1f, 1f, 1f, 1f);
            Set(lines, "setInitialColor", true);
            Make("Line", g, Vector3.zero).AddComponent<LineRenderer>();
            return g;
        }

        // Prefabs are built inactive; the pool hands out active clones.
        static GameObject Prefab(string name)
        {
            GameObject g = Make(name, null, Vector3.zero);
            // Because it is inactive, a prefab is skipped by Host.Live and by the physics queries,
            // so it is never counted or hit.
            g.SetActive(false);
            return g;
        }

        // What lasers can hit: a sphere collider on one of their layers.
        static GameObject Shootable(string name, int layer, float radius)
        {
            GameObject g = Prefab(name);
            g.layer = layer;
            // The sphere collider is what OverlapSphere and SphereCast find; the LineGroup and its
            // Line child are blank art.
            g.AddComponent<SphereCollider>().radius = radius;
            g.AddComponent<LineGroup>();
            Make("Line", g, Vector3.zero).AddComponent<LineRenderer>();
            return g;
        }

        static LineRenderer Gun(GameObject group, string name, float x)
        {
            LineRenderer line = Make(name, group, new Vector3(x, -0.3f, 0.3f)).AddComponent<LineRenderer>();
            // The gun stays hidden until PlayerLasers.Fire enables it. An x of -0.3 or 0.3 lines
            // each gun up with the matching controller's offset.
            line.enabled = false;
            return line;
        }
    }
}
