/*
 * Reparents the target object to the left or right controller and places it one unit along that
 * controller's local forward axis.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class HandSwitch : MonoBehaviour
    {
        [SerializeField]
        private GameObject leftController, rightController;

        [SerializeField]
        private GameObject target;

        // Use this for initialization
        void Start()
        {

        }

        public void SetLefty()
        {
            target.transform.parent = leftController.transform;
            // localPosition is set after reparenting, so the offset is measured from the new
            // parent.
            target.transform.localPosition = Vector3.forward;
        }

        public void SetRighty()
        {
            target.transform.parent = rightController.transform;
            target.transform.localPosition = Vector3.forward;
        }
    }
}
