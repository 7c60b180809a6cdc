/*
 * Each frame a fighter advances its orbit angle, moves toward that point on a circle around the
 * player, and counts down to hitting the player's health for one. All of this stops once the game
 * is lost.
 */
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    /// <summary>
    /// Flies out to circle the player and hits its shields at a fixed interval.
    /// </summary>
    public class Fighter : Enemy
    {
        [SerializeField]
        private float speed = 40f;

        [SerializeField]
        private float orbitRadius = 30f;

        [SerializeField]
        private float attackInterval = 5f;

        private float angle;
        private float timeToAttack;

        protected override void OnEnable()
        {
            base.OnEnable();
            angle = 0f;
            timeToAttack = attackInterval;
        }

        void Update()
        {
            if (lost)
            {
                return;
            }
            // The angle grows by speed/orbitRadius radians a second, 40/30 ≈ 1.33, so the orbit
            // point moves at 40 units a second. At 0.05 s a frame that is about 0.067 radians.
            angle += speed / orbitRadius * Time.deltaTime;
            Vector3 dest = Player.Instance.transform.position + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * orbitRadius;
            transform.position = Vector3.MoveTowards(transform.position, dest, speed * Time.deltaTime);

            timeToAttack -= Time.deltaTime;
            if (timeToAttack <= 0)
            {
                // The countdown restarts from OnEnable, so a spawned fighter first hits 5 s after
                // it appears, then every 5 s.
                timeToAttack = attackInterval;
                Player.Instance.Health.ApplyDamage(1);
            }
        }
    }
}
