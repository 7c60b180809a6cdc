/*
 * Controls the player ship. Awake registers the singleton and loads the Title Screen additively
 * when only one scene is open. Fire casts a sphere along the camera-to-target direction and spawns
 * pooled hit sparks and laser visuals. Shields are the HealthTracker hit points. OnEnable connects
 * HealthTracker events to game over, low-shield announcements, shield-hit effects and the
 * OnShieldsChange broadcast, and OnDisable removes the same handlers. Score sends each new value
 * to ScoreText when one exists.
 */
using System;
using UnityEngine;
using Assets.Scripts.Utility;
using Assets.Scripts.UI;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(HealthTracker))]
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// OnFire is raised on every Fire call, even when CanFire is false; TitleScreenEvents uses
        /// it as its start signal.
        /// </summary>
        public static event Action OnFire;
        public static event Action<RaycastHit> OnLaserHit;
        public static event Action<int> OnShieldsChange;

        private static Player instance;

        [SerializeField]
        private GameObject cameraObj;

        [SerializeField]
        private GameObject target;

        [SerializeField]
        private GameObject shield;

        private Rigidbody rb;

        private float laserRadius = 1f;
        private float maxLaserRange = 2500f;
        /// <summary>
        /// Layers 9, 10 and 11 as a bit mask: 512 + 1024 + 2048 = 3584.
        /// </summary>
        private int SHOT_LAYER_MASK = (1 << 9) | (1 << 10) | (1 << 11);
        /// <summary>
        /// Flips after every shot and is passed to PlayerLasers.Fire.
        /// </summary>
        private bool fireLeft;

        private int score;
        
        /// <summary>
        /// Other classes can only set it; GameManager enables it each level and disables it on loss
        /// and at level end.
        /// </summary>
        public bool CanFire { private get; set; }

        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                ScoreText scoreText = ScoreText.Instance;
                score = value;

                if (scoreText != null)
                {
                    scoreText.Score = score;
                }
            }
        }

        public HealthTracker Health
        {
            get
            {
                return GetComponent<HealthTracker>();
            }
        }

        public static Player Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Values of 4 or more are ignored, so GameManager's per-level increment stops at 3; lower
        /// values are stored and broadcast.
        /// </summary>
        public int CurrentShields
        {
            get
            {
                return GetComponent<HealthTracker>().hitPoints;
            }
            set
            {
                if(value < 4)
                {
                    GetComponent<HealthTracker>().hitPoints = value;
                    NewShieldValue();
                }
            }
        }

        // Use this for initialization
        void Awake()
        {
            instance = this;
            rb = GetComponent<Rigidbody>();

            // When the game starts from this scene alone, the title screen is loaded on top of it.
            if (SceneManager.sceneCount == 1)
            {
                SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
            }
        }

        void FixedUpdate()
        {
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                Fire();
            }
        }

        void OnEnable()
        {
            // Instance is set here as well, because OnEnable can run again after a disable without
            // Awake running.
            instance = this;
            Health.OnOutOfHealth += Lose;
            Health.OnDamageApplied += CheckForLowHealth;
            Health.OnDamageApplied += ShowShield;
            Health.OnHealthChanged += NewShieldValue;
            GameManager.OnGameStart += ResetHealth;
            // Broadcasts the starting shield count so listeners can show it right away.
            NewShieldValue();
        }
        void OnDisable()
        {
            Health.OnOutOfHealth -= Lose;
            Health.OnDamageApplied -= CheckForLowHealth;
            Health.OnDamageApplied -= ShowShield;
            Health.OnHealthChanged -= NewShieldValue;
            GameManager.OnGameStart -= ResetHealth;
        }

        public void Fire()
        {
            if (CanFire)
            {
                FireLasers();
            }
            if (OnFire != null)
            {
                OnFire();
            }
        }

        /// <summary>
        /// When nothing is hit, the laser visual still travels to the point 2500 units along the
        /// aim direction.
        /// </summary>
        private void FireLasers()
        {
            Vector3 dir = (target.transform.position - cameraObj.transform.position).normalized;

            Vector3 destPoint = cameraObj.transform.position + maxLaserRange * dir;
            RaycastHit hit;
            if (Physics.SphereCast(cameraObj.transform.position, laserRadius, dir, out hit, maxLaserRange, SHOT_LAYER_MASK, QueryTriggerInteraction.Ignore))
            {
                destPoint = hit.point;

                GameObject go = ObjectPool.instance.GetObjectForType("HitSparks", false);
                go.transform.position = hit.point;
                // Points the sparks' forward axis along the surface normal.
                go.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
                if (OnLaserHit != null)
                {
                    OnLaserHit(hit);
                }
            }

            GameObject g = ObjectPool.instance.GetObjectForType("PlayerLaserGroup", false);
            // The laser group is parented to the player at its origin and rotated to match the
            // camera.
            g.transform.parent = transform;
            g.transform.rotation = cameraObj.transform.rotation;
            g.transform.localPosition = Vector3.zero;
            g.GetComponent<PlayerLasers>().Fire(fireLeft, destPoint);
            fireLeft = !fireLeft;
        }

        void Lose()
        {
            GameManager.Instance.Lose(GameOverReason.NoMoreHealth);
        }

        void CheckForLowHealth()
        {
            // Announces on every damage event at 2 or fewer shields, not only when the count first
            // drops to 2.
            if (Health.hitPoints <= 2)
            {
                AnnouncerController.Current.PlayClip(Announcement.ShieldsLow);
            }
        }

        void ResetHealth()
        {
            GetComponent<HealthTracker>().ResetHitPoints();
        }

        void ShowShield()
        {
            GameObject shieldHit = ObjectPool.instance.GetObjectForType("ShieldHitOMG", false);
            shieldHit.transform.position = gameObject.transform.position;
            shieldHit.GetComponent<ParticleSystem>().Play();
            shieldHit.GetComponent<AudioSource>().Play();
        }

        void NewShieldValue()
        {
            if (OnShieldsChange != null)
            {
                OnShieldsChange(GetComponent<HealthTracker>().hitPoints);
            }
        }
    }
}
