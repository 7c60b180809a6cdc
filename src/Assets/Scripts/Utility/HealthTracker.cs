using System;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Hit points with events; a laser hit on this object costs one.
    /// </summary>
    public class HealthTracker : MonoBehaviour
    {
        public event Action OnOutOfHealth;
        public event Action OnDamageApplied;
        public event Action OnHealthChanged;

        public int hitPoints;

        [SerializeField]
        private int startingHitPoints = 1;

        void OnEnable()
        {
            // An object reused from the pool starts at full health.
            ResetHitPoints();
            Player.OnLaserHit += OnLaserHit;
        }
        void OnDisable()
        {
            Player.OnLaserHit -= OnLaserHit;
        }

        void OnLaserHit(RaycastHit hit)
        {
            if (hit.collider.gameObject == gameObject)
            {
                ApplyDamage(1);
            }
        }

        public void ApplyDamage(int damage)
        {
            // Once out of health further damage is ignored, so OnOutOfHealth comes once.
            if (hitPoints <= 0)
            {
                return;
            }
            hitPoints -= damage;
            if (OnDamageApplied != null)
            {
                OnDamageApplied();
            }
            if (OnHealthChanged != null)
            {
                OnHealthChanged();
            }
            if (hitPoints <= 0 && OnOutOfHealth != null)
            {
                OnOutOfHealth();
            }
        }

        public void ResetHitPoints()
        {
            hitPoints = startingHitPoints;
            if (OnHealthChanged != null)
            {
                OnHealthChanged();
            }
        }
    }
}
