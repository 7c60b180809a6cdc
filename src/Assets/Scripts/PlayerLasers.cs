/*
 * Draws one laser line from the chosen gun to the hit point and hides the other gun's line. After
 * showTime it returns the laser group to the ObjectPool.
 */
using System.Collections;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Shows one gun's laser line for a moment, then goes back to the pool.
    /// </summary>
    public class PlayerLasers : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer leftLaser, rightLaser;

        [SerializeField]
        private float showTime = 0.1f;

        public void Fire(bool fireLeft, Vector3 destPoint)
        {
            LineRenderer laser = fireLeft ? leftLaser : rightLaser;
            // Both flags are set, so a reused group never still shows the line from its previous
            // shot.
            leftLaser.enabled = fireLeft;
            rightLaser.enabled = !fireLeft;
            laser.SetPosition(0, laser.transform.position);
            laser.SetPosition(1, destPoint);
            StartCoroutine(ReturnToPool());
        }

        IEnumerator ReturnToPool()
        {
            yield return new WaitForSeconds(showTime);
            ObjectPool.instance.PoolObject(gameObject);
        }
    }
}
