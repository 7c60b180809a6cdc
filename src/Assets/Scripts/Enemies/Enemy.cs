using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    /// <summary>
    /// Shot down, an enemy scores its points and goes back to the pool; once the game is lost it
    /// stops.
    /// </summary>
    [RequireComponent(typeof(HealthTracker))]
    public abstract class Enemy : MonoBehaviour
    {
        [SerializeField]
        private int points = 100;

        protected bool lost;

        protected virtual void OnEnable()
        {
            // Reused from the pool, an enemy starts afresh.
            lost = false;
            GetComponent<HealthTracker>().OnOutOfHealth += OnOutOfHealth;
            GameManager.OnLose += OnLose;
        }
        void OnDisable()
        {
            GetComponent<HealthTracker>().OnOutOfHealth -= OnOutOfHealth;
            GameManager.OnLose -= OnLose;
        }

        void OnLose()
        {
            lost = true;
        }

        protected virtual void OnOutOfHealth()
        {
            Player.Instance.Score += points;
            Leave();
        }

        protected virtual void Leave()
        {
            GameManager.Instance.RemoveFromLiveEnemies(gameObject);
            ObjectPool.instance.PoolObject(gameObject);
        }
    }
}
