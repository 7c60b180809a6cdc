/*
 * Fades the LineGroup on the same object from opaque to transparent once per second, keeping its
 * initial RGB and jumping back to opaque at each wrap.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class Blinker : MonoBehaviour
    {
        private LineGroup lineGroup;
        private float time = 0.0f;
        private Color baseColor;

        // Use this for initialization
        void Start()
        {
            lineGroup = GetComponent<LineGroup>();
            baseColor = lineGroup.initialColor;
        }

        // Update is called once per frame
        void Update()
        {
            time += Time.deltaTime;
            time = time % 1;
            lineGroup.LineColor = new Color(baseColor.r, baseColor.g, baseColor.b, 1 - time);
        }
    }
}
