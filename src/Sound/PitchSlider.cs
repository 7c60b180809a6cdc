using g = UnityEngine;

namespace Sound
{
    /// <summary>
    /// Has no members in this file.
    /// </summary>
    public class PitchSlider : g.MonoBehaviour
    {
    }
}
