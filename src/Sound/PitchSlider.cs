using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Has no members in this file.
    /// </summary>
    public class PitchSlider : MonoBehaviour
    {
    }
}
