using UnityEngine;

namespace Assets.Scripts
{
    public class Blinker : MonoBehaviour
    {
        private LineGroup lineGroup;
        private float time = 0.0f;
        private Color pubColor;

        // Use this for initialization
        void Start()
        {
            lineGroup = GetComponent<LineGroup>();
            pubColor = lineGroup.initialColor;
        }

        // Update is called once per frame
        void Update()
        {
            // Time wraps every second, so alpha ramps from 1 down to 0 once per second and jumps
            // back.
            time += Time.deltaTime;
            time = time % 1;
            lineGroup.LineColor = new Color(pubColor.r, pubColor.g, pubColor.b, 1 - time);
        }
    }
}
