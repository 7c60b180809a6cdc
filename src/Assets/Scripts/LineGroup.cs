/*
 * Collects the LineRenderer on this object and those on its children each time the object is
 * enabled, and LineColor recolours all of them together. Every frame it sets their width in
 * proportion to their distance from the main camera, so lines keep roughly the same thickness on
 * screen. Blinker drives LineColor to fade the group.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class LineGroup : MonoBehaviour
    {
        [SerializeField]
        private float baseWidth = 0.0025f;

        public Color initialColor;

        [SerializeField]
        private bool setInitialColor = false;

        private List<LineRenderer> lines = new List<LineRenderer>();

        private Color lineColor;

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                foreach(LineRenderer line in lines)
                {
                    line.startColor = value;
                    line.endColor = value;
                }
            }
        }

        public void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Clearing first lets Refresh be run again after children are added or removed.
            lines.Clear();
            LineRenderer rootLine = GetComponent<LineRenderer>();
            if(rootLine != null)
            {
                lines.Add(rootLine);
            }
            lines.AddRange(transform.GetComponentsInChildren<LineRenderer>());
            if(setInitialColor)
            {
                LineColor = initialColor;
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            float dist = Vector3.Distance(Camera.main.transform.position, transform.position);
            // Example: baseWidth 0.0025 at 400 units from the camera gives a width of 1.
            float width = baseWidth * dist;
            foreach(LineRenderer line in lines)
            {
                line.startWidth = line.endWidth = width;
            }
        }
    }
}
