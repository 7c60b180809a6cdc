using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Turns to face the main camera every frame.
    /// </summary>
    public class Billboard : MonoBehaviour
    {
        void Update()
        {
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
