/*
 * Keeps one persistent music player that switches tracks by sliding pitch through an Animator.
 * PlayTrack finds a track by clip name, can slide the pitch to zero first, puts the clip into the
 * AudioSource and slides the pitch back up. The music on/off preference is read from and saved to
 * PlayerPrefs, and while music is off every pitch request becomes Zero. SelectLevelTrack maps a
 * level number to a table of wave tracks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Sound
{
    [Serializable]
    public class TrackData
    {
        public AudioClip clip;
        public bool shouldLoop;
        public float delay;
        /// <summary>
        /// Per-track settings; volume is multiplied by MasterVolume when the track is swapped in.
        /// </summary>
        public float pitch = 1f;
        public float volume = 1f;
    }

    public class MusicController : MonoBehaviour
    {
        public static MusicController Current { get; private set; }
        public AudioSource audioSource;
        public List<TrackData> tracks;

        [SerializeField]
        Animator _animator;

        /// <summary>
        /// Cast to int for the Animator "pitch" parameter: Zero is 0, Half is 1 and Full is 2.
        /// </summary>
        public enum Pitch
        {
            Zero,
            Half,
            Full
        }

        public event Action<bool> OnMusicActiveUpdate;
        private const string _musicPrefName = "PlayMusic";
        /// <summary>
        /// Fade-out waits: 0.75 seconds from Full and 0.4 seconds from Half.
        /// </summary>
        private const float _wholeSlideDuration = 0.75f;
        private const float _halfSlideDuration = 0.4f;

        public bool PlayMusic
        {
            get { return _playMusic; }
            set
            {
                _playMusic = value;
                PlayerPrefs.SetInt(_musicPrefName, (value ? 1 : 0));
                PlayerPrefs.Save();
                if (OnMusicActiveUpdate != null)
                {
                    OnMusicActiveUpdate(value);
                }
            }
        }
        bool _playMusic;

        void Awake()
        {
            // The first instance survives scene loads; any later one destroys its own GameObject.
            if (Current == null)
            {
                Current = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Current != this)
            {
                Destroy(gameObject);
            }

            SetFromPlayerPrefs();
            MasterVolume = 1f;
        }

        void SetFromPlayerPrefs()
        {
            if (PlayerPrefs.HasKey(_musicPrefName))
            {
                _playMusic = PlayerPrefs.GetInt(_musicPrefName) > 0;
            }
            else
            {
                // Uses the setter on first run, so the default is saved and OnMusicActiveUpdate
                // fires.
                PlayMusic = true;
            }
        }

        /// <summary>
        /// Rows follow the four-level cycle used by SelectLevelTrack, with the last row for boss
        /// levels; columns are the choices within a row.
        /// </summary>
        private string[][] waveTracks = new string[][] {
            new string[] {
                "VecWars_Stage1_Wave1_Full",
                "VecWars_Stage2_Wave1_Full",
                "VecWars_Stage3_Wave1_Full"
            },
            new string[] {
                "VecWars_Stage1_Wave2_Full",
                "VecWars_Stage2_Wave2_Full",
                "VecWars_Stage3_Wave2_Full"
            },
            new string[] {
                "VecWars_Stage1_Wave3_Full",
                "VecWars_Stage2_Wave3_Full",
                "VecWars_Stage3_Wave3_Full"
            },
            new string[] {
                "VecWars_Stage1_BossWave_Full",
                "VecWars_Stage2_BossWave_Full",
                "VecWars_Stage3_BossWave_Full"
            },
        };

        public Pitch CurrentPitch { get; private set; }
        public TrackData ActiveTrack { get; private set; }
        public TrackData QueuedTrack { get; private set; }
        public float MasterVolume { get; set; }

        public void PlayTrack(string trackName, bool fadeOut = false, bool fadeIn = false, Pitch targetPitch = Pitch.Full)
        {
            var track = TrackByName(trackName);
            // An unknown name gives null, which equals a null ActiveTrack; a repeated request only
            // restarts playback if it has stopped.
            if (track == ActiveTrack)
            {
                EnsureTrackIsPlaying(targetPitch);
                return;
            }
            // Stopping coroutines cancels any fade in progress, so the latest request is the one
            // that plays.
            StopAllCoroutines();
            StartCoroutine(CoPlayTrack(track, fadeOut, fadeIn, targetPitch));
        }

        public string SelectLevelTrack(bool hasRestarted, int level)
        {
            // Example: on a first run, level 2 gets the first track of row 1. After a restart, or
            // from level 5 on, level 6 uses row (6-1)%4 = 1 with a random column, and level 8 uses
            // row 3.
            if (level < 5 && !hasRestarted)
            {
                return waveTracks[level - 1][0];
            }
            int row = (level - 1) % 4;
            string[] trackOptions = waveTracks[row];
            return trackOptions[UnityEngine.Random.Range(0, trackOptions.Length)];
        }

        public void SlideCurrentTrackPitch(Pitch pitch, bool slideInstantly = false)
        {
            pitch = PlayMusic ? pitch : Pitch.Zero;
            _animator.SetInteger("pitch", (int)pitch);
            CurrentPitch = pitch;
            // The trigger is cleared first so a leftover instant request cannot apply to a later
            // gradual slide.
            _animator.ResetTrigger("instant");
            if (slideInstantly && pitch == Pitch.Full)
            {
                _animator.SetTrigger("instant");
            }
        }

        void EnsureTrackIsPlaying(Pitch targetPitch)
        {
            if (!audioSource.isPlaying)
            {
                SlideCurrentTrackPitch(targetPitch, true);
                audioSource.Play();
            }
        }

        IEnumerator CoPlayTrack(TrackData track, bool fadeOut, bool fadeIn, Pitch targetPitch)
        {
            QueuedTrack = track;

            // No wait when fade-out is off or the pitch is already Zero.
            if (fadeOut && CurrentPitch != Pitch.Zero)
            {
                float fadeOutDuration = CurrentPitch == Pitch.Full ? _wholeSlideDuration : _halfSlideDuration;
                SlideCurrentTrackPitch(Pitch.Zero);
                yield return new WaitForSeconds(fadeOutDuration);
            }

            SwapInQueuedTrack();
            // Without fadeIn, the slide to the target pitch is instant when the target is Full.
            SlideCurrentTrackPitch(targetPitch, !fadeIn);
            audioSource.Play();
        }

        TrackData TrackByName(string trackName)
        {
            // Returns the first track whose clip name matches, or null when none does.
            return tracks.FirstOrDefault(t => t.clip.name == trackName);
        }

        void SwapInQueuedTrack()
        {
            ActiveTrack = QueuedTrack;
            if (ActiveTrack != null)
            {
                audioSource.clip = ActiveTrack.clip;
                audioSource.volume = ActiveTrack.volume * MasterVolume;
                audioSource.loop = ActiveTrack.shouldLoop;
            }
            QueuedTrack = null;
        }
    }
}
