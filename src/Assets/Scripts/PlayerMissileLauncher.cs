/*
 * Tracks a capped missile count and allows one PlayerMissile in flight at a time, launched from a
 * spawn point. When no spawn point is assigned, it uses the Billboard child of the player. Every
 * change to the count is broadcast through OnMissileCountUpdate. At game start, any missile in
 * flight explodes and the count is refilled to three.
 */
using UnityEngine;
using System;

namespace Assets.Scripts
{
    public class PlayerMissileLauncher : MonoBehaviour
    {
        public static PlayerMissileLauncher Instance { get; private set; }

        public static event Action<int> OnMissileCountUpdate;

        public PlayerMissile missilePrefab;
        public Transform spawnLocation;

        int _startingMissiles = 3;
        int _maxMissiles = 3;

        public int MissilesLeft
        {
            get { return _missilesLeft; }
            set
            {
                // Clamps to 0..3 and skips the event when the value does not change; for example,
                // 3 + 1 stays 3 and nothing is broadcast.
                int newValue = Mathf.Max(0, value);
                newValue = Mathf.Min(newValue, _maxMissiles);
                if (_missilesLeft == newValue)
                {
                    return;
                }
                _missilesLeft = newValue;
                if(OnMissileCountUpdate != null)
                {
                    OnMissileCountUpdate(_missilesLeft);
                }
            }
        }
        /// <summary>
        /// Starts at 0 until OnGameStart calls ResetMissiles.
        /// </summary>
        int _missilesLeft;

        PlayerMissile _missile;

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            GameManager.OnGameStart += ResetMissiles;
        }
        void OnDisable()
        {
            GameManager.OnGameStart -= ResetMissiles;
        }

        void Start()
        {
            // Needs Player.Instance to be set already, which Player does in Awake.
            if (spawnLocation == null)
            {
                Billboard bill = Player.Instance.GetComponentInChildren<Billboard>();
                if (bill)
                {
                    spawnLocation = bill.transform;
                }
                else
                {
                    Debug.LogWarning("No billboard for missile launcher");
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                LaunchMissile();
            }
        }

        public void LaunchMissile()
        {
            // Unity compares a destroyed object as equal to null, so a new launch is possible once
            // the previous missile is gone.
            if(_missile != null || MissilesLeft <= 0 || spawnLocation == null)
            {
                return;
            }
            _missile = Instantiate(missilePrefab, spawnLocation.position, Quaternion.identity);
            MissilesLeft--;
        }

        void ResetMissiles()
        {
            if(_missile != null)
            {
                _missile.Explode();
            }
            MissilesLeft = _startingMissiles;
        }
    }
}
