using UnityEngine;

namespace Assets.Scripts.Enemies
{
    /// <summary>
    /// Flies to an untargeted crate, grabs it and climbs; above the escape height the crate is
    /// lost.
    /// </summary>
    public class Lander : Enemy
    {
        [SerializeField]
        private float speed = 100f;

        [SerializeField]
        private float grabHeight = 10f;

        [SerializeField]
        private float escapeHeight = 150f;

        private Crate crate;

        public void OnSpawn()
        {
            crate = null;
        }

        void Update()
        {
            if (lost)
            {
                return;
            }
            if (Carrying)
            {
                transform.position += Vector3.up * speed * Time.deltaTime;
                if (transform.position.y > escapeHeight)
                {
                    crate.OnDestroyed();
                    Leave();
                }
                return;
            }
            // Picks another crate when its own went away before it was reached.
            if (crate == null || !crate.gameObject.activeInHierarchy || crate.targetedLander != gameObject)
            {
                crate = GameManager.Instance.GetUntargetedCrate();
                if (crate == null)
                {
                    return;
                }
                crate.targetedLander = gameObject;
            }
            Vector3 dest = crate.transform.position + Vector3.up * grabHeight;
            transform.position = Vector3.MoveTowards(transform.position, dest, speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, dest) < 0.01f)
            {
                crate.OnGrabbed(gameObject);
            }
        }

        // A carried crate that was shot has gone back to the pool.
        private bool Carrying
        {
            get { return crate != null && crate.transform.parent == transform; }
        }

        protected override void OnOutOfHealth()
        {
            if (crate != null && crate.targetedLander == gameObject)
            {
                crate.targetedLander = null;
                if (Carrying)
                {
                    crate.Drop();
                }
            }
            base.OnOutOfHealth();
        }
    }
}
