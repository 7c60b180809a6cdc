/*
 * Runs the wave loop of the game scene: Start registers the singleton and opens level one,
 * OnNewLevel sets crate, lander and fighter quotas or spawns a boss, and Update counts down timers
 * that draw enemies from ObjectPool. Enemies and crates are tracked in two sets that other
 * components shrink through RemoveFromLiveEnemies and RemoveFromLiveCrates. Emptying the enemy set
 * with nothing left to spawn ends the level, and emptying the crate set loses the game. Losing
 * waits five seconds, then swaps the Game scene for the Title Screen and sets hasRestarted, which
 * changes later music choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utility;
using Assets.Scripts.Enemies;
using System;
using UnityEngine.SceneManagement;
using Sound;

namespace Assets.Scripts
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Raised only when level reaches 1; Player and PlayerMissileLauncher subscribe to it to
        /// reset health and missiles.
        /// </summary>
        public static event Action OnGameStart;
        public static event Action OnLose;

        /// <summary>
        /// Set in Start, so it is null for any caller that runs before this component's Start.
        /// </summary>
        public static GameManager Instance
        {
            get { return instance; }
        }
        private static GameManager instance;

        /// <summary>
        /// Hold the pooled objects currently in play; because they are sets, adding or removing the
        /// same object twice has no extra effect.
        /// </summary>
        private HashSet<GameObject> liveEnemies = new HashSet<GameObject>();
        private HashSet<GameObject> liveCrates = new HashSet<GameObject>();

        /// <summary>
        /// Landers spawn on a ring 1200 to 1300 units from the origin, 50 to 100 units up.
        /// </summary>
        private float MIN_LANDER_SPAWN_DISTANCE = 1200f;
        private float MAX_LANDER_SPAWN_DISTANCE = 1300f;
        private float MIN_LANDER_SPAWN_ALTITUDE = 50f;
        private float MAX_LANDER_SPAWN_ALTITUDE = 100f;

        /// <summary>
        /// Crates lie on a ring 50 to 200 units out at height -50, each placed more than 50 units
        /// from every crate already tracked.
        /// </summary>
        private float MIN_CRATE_DISTANCE = 50f;
        private float MAX_CRATE_DISTANCE = 200f;
        private float CRATE_ALTITUDE = -50f;
        private float CRATE_EXCLUSION_DISTANCE = 50f;
        private int MAX_CRATES = 8;
        private int level = 0;

        /// <summary>
        /// Per-level quotas and countdowns, refilled by OnNewLevel and consumed by Update.
        /// </summary>
        private int landersLeftToSpawn;
        private int fightersLeftToSpawn;
        private float timeToNextLanderSpawn;
        private float timeToNextFighterSpawn;

        private int landersPerWave;

        /// <summary>
        /// Static, so it outlives the scene unload in ReturnToMenu and is seen by the next
        /// GameManager, where it steers SelectLevelTrack.
        /// </summary>
        private static bool hasRestarted;
        
        [SerializeField]
        GameObject levelInterstitial;
        
        [SerializeField]
        GameOverText gameOverSign;

        [SerializeField]
        GameObject defendCratesSign;

        /// <summary>
        /// While true, Update spawns nothing; only a non-boss OnNewLevel sets it back to false.
        /// </summary>
        private bool bossLevel;

        public int LiveCrateCount
        {
            get { return liveCrates.Count; }
        }

        // Use this for initialization
        void Start()
        {
            instance = this;
            defendCratesSign.SetActive(true);
            OnNewLevel();
            
            // Makes Game the active scene, so objects created afterwards are placed in it.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Game"));
        }

        /// <summary>
        /// Stops firing, switches the music, shows the reason text and starts the five-second
        /// return; spawning stops because Update checks whether gameOverSign is active.
        /// </summary>
        public void Lose(GameOverReason reason)
        {
            Player.Instance.CanFire = false;
            MusicController.Current.PlayTrack("Game_Over_Music", true, true);
            gameOverSign.Show(reason);
            AnnouncerController.Current.PlayClip(Announcement.GameOver);
            StartCoroutine(ReturnToMenu());
            if (OnLose != null)
            {
                OnLose();
            }
        }
        /// <summary>
        /// Master is made active before Title Screen loads and Game unloads, so the active scene is
        /// never the one being removed.
        /// </summary>
        IEnumerator ReturnToMenu()
        {
            yield return new WaitForSeconds(5f);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Master"));
            SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("Game");
            hasRestarted = true;
        }

        /// <summary>
        /// Start calls this for level one. Each call increments level, picks music, refills crates
        /// on level 1 and every fifth level, and sets up either a boss or lander and fighter
        /// quotas. Level 20 does both: crates are refilled and a boss spawns.
        /// </summary>
        public void OnNewLevel()
        {
            Player.Instance.CanFire = true;
            level++;

            if (level == 1 && OnGameStart != null)
            {
                OnGameStart();
            }
            MusicController.Current.PlayTrack(MusicController.Current.SelectLevelTrack(hasRestarted, level), true, true);

            if (level == 1 || level % 5 == 0)
            {
                // Clear everything on wave 1 and every 5 waves.
                foreach (GameObject currCrate in liveCrates)
                {
                    ObjectPool.instance.PoolObject(currCrate);
                }

                // Crates are placed one at a time, so each PickClearCratePosition call is checked
                // against the crates already added.
                for (int i = 0; i < MAX_CRATES; i++)
                {
                    SpawnCrate();
                }
            }

            // Levels 4, 8, 12 and so on are boss levels, and the lander and fighter quotas are not
            // refilled on them.
            if (level % 4 == 0)
            {
                SpawnBoss();
            }
            else
            {
                bossLevel = false;
                // Example, level 3: 2*3-1 = 5 fighters, 6+6 = 12 landers, waves of min(5, 5) = 5;
                // level 1 gives 1 fighter, 8 landers and waves of 3.
                fightersLeftToSpawn = (2 * level - 1);
                landersLeftToSpawn = 6 + level * 2;
                landersPerWave = Mathf.Min(5, 3 + (level - 1));
                AnnouncerController.Current.PlayClip(Announcement.DefendTheCrates);
            }

            // Zero timers make the first lander wave and the first fighter appear on the next
            // Update that spawns.
            timeToNextLanderSpawn = 0;
            timeToNextFighterSpawn = 0;

            // One extra missile and one extra shield each level; the setters cap missiles at 3 and
            // ignore shield values of 4 or more.
            PlayerMissileLauncher.Instance.MissilesLeft++;
            Player.Instance.CurrentShields++;
        }

        // Update is called once per frame
        void Update()
        {
            // Spawning pauses while the interstitial or the game-over sign is shown, and for the
            // whole boss level.
            if (!levelInterstitial.activeSelf && !gameOverSign.gameObject.activeSelf && !bossLevel)
            {
                timeToNextLanderSpawn -= Time.deltaTime;
                timeToNextFighterSpawn -= Time.deltaTime;

                if (timeToNextLanderSpawn <= 0 && landersLeftToSpawn > 0)
                {
                    SpawnLanderWave();
                }
                if (timeToNextFighterSpawn <= 0 && fightersLeftToSpawn > 0)
                {
                    SpawnFighter();
                }
                // Editor-only shortcuts: Space deals 10 damage to every live enemy and zeroes both
                // spawn quotas; C destroys every crate.
                if (Application.isEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        // The set is copied first in case damage or destruction removes entries
                        // from it during the loop.
                        GameObject[] tmpEnemies = new GameObject[liveEnemies.Count];
                        liveEnemies.CopyTo(tmpEnemies);
                        foreach (GameObject g in tmpEnemies)
                        {
                            g.GetComponent<HealthTracker>().ApplyDamage(10);
                            landersLeftToSpawn = 0;
                            fightersLeftToSpawn = 0;
                        }
                    }
                    else if (Input.GetKeyDown(KeyCode.C))
                    {
                        GameObject[] tmpCrates = new GameObject[liveCrates.Count];
                        liveCrates.CopyTo(tmpCrates);
                        foreach (GameObject g in tmpCrates)
                        {
                            g.GetComponent<Crate>().OnDestroyed();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spawns up to landersPerWave landers, spaced 0.2 radians apart from a random start angle.
        /// Example: with waves of 5 and 2 landers left, 2 spawn, the quota drops to 0 and the
        /// next-wave timer is still set to 5 to 10 seconds.
        /// </summary>
        private void SpawnLanderWave()
        {
            int landersInWave = Mathf.Min(landersPerWave, landersLeftToSpawn);

            float currAngle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);

            for (int i = 0; i < landersInWave; i++)
            {
                GameObject g = ObjectPool.instance.GetObjectForType("Lander", false);
                liveEnemies.Add(g);

                float distance = UnityEngine.Random.Range(MIN_LANDER_SPAWN_DISTANCE, MAX_LANDER_SPAWN_DISTANCE);
                currAngle += 0.2f;
                // Unit vector on the XZ plane scaled to the ring distance; y is then replaced by a
                // random altitude.
                Vector3 dest = new Vector3(Mathf.Cos(currAngle), 0f, Mathf.Sin(currAngle)) * distance;
                dest.y = UnityEngine.Random.Range(MIN_LANDER_SPAWN_ALTITUDE, MAX_LANDER_SPAWN_ALTITUDE);
                g.transform.position = dest;
                g.GetComponent<Lander>().OnSpawn();
            }

            landersLeftToSpawn -= landersInWave;
            timeToNextLanderSpawn = UnityEngine.Random.Range(5f, 10f);
        }

        private void SpawnFighter()
        {
            GameObject g = ObjectPool.instance.GetObjectForType("Fighter", false);
            // Fighters start at the origin, and the next one is due in 3 to 5 seconds.
            g.transform.position = Vector3.zero;
            timeToNextFighterSpawn = UnityEngine.Random.Range(3f, 5f);
            liveEnemies.Add(g);
            fightersLeftToSpawn--;
        }

        private void SpawnCrate()
        {
            // Fetch from pool
            GameObject g = ObjectPool.instance.GetObjectForType("Crate", false);
            liveCrates.Add(g);

            Vector3 destCrate = PickClearCratePosition();
            g.transform.position = destCrate;
            // Rotate is relative, so the random yaw adds to whatever rotation the pooled object
            // already has.
            g.transform.Rotate(0, UnityEngine.Random.Range(0f, 360f), 0f);
        }

        /// <summary>
        /// Draws random points until one is farther than CRATE_EXCLUSION_DISTANCE from every crate
        /// in liveCrates.
        /// </summary>
        private Vector3 PickClearCratePosition()
        {
            Vector3 candidate = PickCratePosition();
            while(IsTooCloseToCrate(candidate))
            {
                candidate = PickCratePosition();
            }
            return candidate;
        }

        private Vector3 PickCratePosition()
        {
            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            float distance = UnityEngine.Random.Range(MIN_CRATE_DISTANCE, MAX_CRATE_DISTANCE);
            Vector3 destCrate = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
            destCrate.y = CRATE_ALTITUDE;
            return destCrate;
        }

        private bool IsTooCloseToCrate(Vector3 position)
        {
            foreach(GameObject otherCrate in liveCrates)
            {
                if(Vector3.Distance(position, otherCrate.transform.position) <= CRATE_EXCLUSION_DISTANCE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The level ends only when the set is empty, no spawns remain and at least one crate
        /// survives; the crate check keeps a lost game from also showing the interstitial.
        /// </summary>
        public void RemoveFromLiveEnemies(GameObject enemy)
        {
            liveEnemies.Remove(enemy);
            if (liveEnemies.Count == 0 && landersLeftToSpawn == 0 && fightersLeftToSpawn == 0 && liveCrates.Count > 0)
            {
                EndLevel();
            }
        }

        /// <summary>
        /// Every lost crate plays an announcement, and losing the last one calls Lose with
        /// NoMoreCrates.
        /// </summary>
        public void RemoveFromLiveCrates(GameObject crate)
        {
            liveCrates.Remove(crate);
            AnnouncerController.Current.PlayClip(Announcement.CrateLost);
            if (liveCrates.Count == 0)
            {
                Lose(GameOverReason.NoMoreCrates);
            }
        }

        private void OnBossDestroyed()
        {
            EndLevel();
        }

        /// <summary>
        /// Returns the first crate in set order whose targetedLander is null, or null when every
        /// crate is targeted or none exist.
        /// </summary>
        public Crate GetUntargetedCrate()
        {
            Crate possibleCrate = null;
            foreach (GameObject cr in liveCrates)
            {
                Crate c = cr.GetComponent<Crate>();
                if (c.targetedLander == null)
                {
                    possibleCrate = c;
                    break;
                }
            }
            return possibleCrate;
        }

        /// <summary>
        /// Does not increment level; it stops fire, shows the interstitial and plays the victory
        /// stinger.
        /// </summary>
        private void EndLevel()
        {
            Player.Instance.CanFire = false;
            levelInterstitial.SetActive(true);
            MusicController.Current.PlayTrack("Wave_Victory_Stinger", true, true);
        }

        /// <summary>
        /// Boss levels set no spawn quotas; they end through the Boss1 OnBossDestroyed event rather
        /// than through RemoveFromLiveEnemies.
        /// </summary>
        private void SpawnBoss()
        {
            bossLevel = true;
            GameObject g = ObjectPool.instance.GetObjectForType("Boss1", false);
            // Handler is added each boss spawn; the boss drops it when it leaves.
            g.GetComponent<Boss1>().OnBossDestroyed += OnBossDestroyed;
        }
    }
}
