using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// Does the engine's part: loads "Master", then runs typed commands a line each, with a status
    /// line at the start and after each command.
    /// </summary>
    public static class Host
    {
        public static void Main(string[] args)
        {
            Application.isEditor = args.Contains("--editor");
            Start();
            Console.WriteLine(Status());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Run(line.Trim());
                Console.WriteLine(Status());
            }
        }

        // The first frame loads "Master", whose Player asks for the title screen, loaded the next.
        public static void Start()
        {
            Scenes.Register();
            SceneManager.LoadSceneAsync("Master", LoadSceneMode.Additive);
            Engine.Step();
            Engine.Step();
        }

        /// <summary>
        /// A key name pressed for one frame, "wait N" seconds of frames, "aim NAME", "lefty",
        /// "righty", "music on" or "music off".
        /// </summary>
        public static void Run(string command)
        {
            string[] words = command.Split(' ', 2);
            HandSwitch hands = Player.Instance.GetComponent<HandSwitch>();
            switch (words[0])
            {
                case "wait":
                    for (int i = (int)Math.Round(float.Parse(words[1]) / Time.deltaTime); i > 0; i--)
                    {
                        Engine.Step();
                    }
                    break;
                case "aim":
                    // The hand controller's part: the aim target goes to the nearest live one.
                    GameObject aimed = Live(words[1]).OrderBy(g => Vector3.Distance(g.transform.position, Player.Instance.transform.position)).FirstOrDefault();
                    if (aimed != null)
                    {
                        Live("Target").First().transform.position = aimed.transform.position;
                    }
                    break;
                case "lefty":
                    hands.SetLefty();
                    break;
                case "righty":
                    hands.SetRighty();
                    break;
                case "music":
                    // The music toggle: saves the setting and slides the pitch to match it.
                    MusicController.Current.PlayMusic = words[1] == "on";
                    MusicController.Current.SlideCurrentTrackPitch(MusicController.Pitch.Full);
                    break;
                default:
                    Engine.Step(Enum.Parse<KeyCode>(words[0]));
                    break;
            }
        }

        public static string Status()
        {
            MusicController music = MusicController.Current;
            string track = music.ActiveTrack == null ? "none" : music.ActiveTrack.clip.name + "@" + music.CurrentPitch;
            return $"t={Time.time:0.00} signs=[{string.Join(",", Engine.objects.Where(g => g.activeInHierarchy && Scenes.SignNames.Contains(g.name)).Select(g => g.name))}]"
                + $" track={track} crates={(GameManager.Instance ? GameManager.Instance.LiveCrateCount : 0)} landers={Live("Lander").Count()}"
                + $" fighters={Live("Fighter").Count()} boss={Live("Boss1").Count()} score={ScoreText.Instance.GetComponent<TextMesh>().text}"
                + $" shields={Player.Instance.CurrentShields} missiles={PlayerMissileLauncher.Instance.MissilesLeft}";
        }

        public static GameObject[] Live(string name)
        {
            return Engine.objects.Where(g => g.name == name && g.activeInHierarchy).ToArray();
        }
    }
}
