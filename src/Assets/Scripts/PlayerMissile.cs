using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Flies along the main camera's forward and explodes at the end of its lifetime or when
    /// something that lasers can hit comes within its blast radius.
    /// </summary>
    public class PlayerMissile : MonoBehaviour
    {
        [SerializeField]
        private float speed = 100f;

        [SerializeField]
        private float lifetime = 3f;

        [SerializeField]
        private float blastRadius = 30f;

        [SerializeField]
        private int damage = 10;

        private int SHOT_LAYER_MASK = (1 << 9) | (1 << 10) | (1 << 11);
        private Vector3 direction;

        void Start()
        {
            direction = Camera.main.transform.forward;
        }

        void Update()
        {
            transform.position += direction * speed * Time.deltaTime;
            lifetime -= Time.deltaTime;
            if (lifetime <= 0 || Physics.OverlapSphere(transform.position, blastRadius, SHOT_LAYER_MASK).Length > 0)
            {
                Explode();
            }
        }

        public void Explode()
        {
            foreach (Collider c in Physics.OverlapSphere(transform.position, blastRadius, SHOT_LAYER_MASK))
            {
                HealthTracker health = c.GetComponent<HealthTracker>();
                if (health != null)
                {
                    health.ApplyDamage(damage);
                }
            }
            Destroy(gameObject);
        }
    }
}
