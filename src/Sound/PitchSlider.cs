/*
 * Declares PitchSlider as a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Sound
{
    public class PitchSlider : MonoBehaviour
    {
    }
}
