using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    [RequireComponent(typeof(HealthTracker))]
    public class Crate : MonoBehaviour
    {
        public GameObject targetedLander;
        
        private Rigidbody rb;
        
        [SerializeField]
        private AudioSource audioSource;

        void Awake()
        {
            this.rb = GetComponent<Rigidbody>();
        }
        //On enable, subscribe to "out of health" event from the health tracker
        public void OnEnable()
        {
            // A pooled crate is re-enabled for reuse, so undo what OnGrabbed left: no lander,
            // gravity on, physics active.
            this.targetedLander = null;
            this.rb.useGravity = true;
            this.rb.isKinematic = false;
            this.GetComponent<HealthTracker>().OnOutOfHealth += OnDestroyed;
        }
        //unsub from the event
        void OnDisable()
        {
            // Matches the subscribe in OnEnable, so each reuse from the pool holds only one
            // handler.
            this.GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;
        }
        void Update()
        {

        }

        //Detach from parent so that it falls down
        public void Drop()
        {
            // Reverses OnGrabbed.
            this.transform.parent = null;
            this.rb.useGravity = true;
            this.rb.isKinematic = false;
        }
        //Remove crate from the "alive" list and pool it (called by event when crate health reaches zero)
        public void OnDestroyed()
        {
            GameManager.Instance.RemoveFromLiveCrates(this.gameObject);
            ObjectPool.instance.PoolObject(this.gameObject);
        }
        //When the lander hooks us, become its child so we translate with it (called when a lander hooks us)
        public void OnGrabbed(GameObject lander)
        {
            this.transform.parent = lander.transform;
            // Kinematic without gravity stops physics from pulling the crate off its parent
            // lander.
            this.rb.useGravity = false;
            this.rb.isKinematic = true;
            this.audioSource.Play();
        }
    }
}
