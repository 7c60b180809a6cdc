/*
 * Plays one announcement clip from an array through the object's AudioSource. The last
 * AnnouncerController to wake becomes Current, which is how callers reach it.
 */
using UnityEngine;

namespace Assets.Scripts
{
    // The announcer's clips follow this order.
    public enum Announcement
    {
        VecWars,
        DefendTheCrates,
        CrateLost,
        ShieldsLow,
        GameOver
    }

    [RequireComponent(typeof(AudioSource))]
    public class AnnouncerController : MonoBehaviour
    {
        public static AnnouncerController Current { get; private set; }

        [SerializeField]
        private AudioClip[] clips;

        void Awake()
        {
            Current = this;
        }

        public void PlayClip(Announcement announcement)
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            // The enum's value is the index, so ShieldsLow plays clips[3]; an array shorter than
            // the enum throws IndexOutOfRangeException.
            audioSource.clip = clips[(int)announcement];
            audioSource.Play();
        }
    }
}
