using System;
using Assets.Scripts.Utility;

namespace Assets.Scripts.Enemies
{
    /// <summary>
    /// The boss level's only enemy; it is never in GameManager's live enemies.
    /// </summary>
    public class Boss1 : Enemy
    {
        public event Action OnBossDestroyed;

        protected override void Leave()
        {
            ObjectPool.instance.PoolObject(gameObject);
            if (OnBossDestroyed != null)
            {
                OnBossDestroyed();
            }
            // Handlers are added each spawn, so the pooled boss starts its next spawn with none.
            OnBossDestroyed = null;
        }
    }
}
