/*
 * Starts the title music and announcement and switches between the title and high-score panels
 * every ten seconds. On the player's first fire, it loads the Game scene additively and unloads
 * the title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sound;

namespace Assets.Scripts
{
    public class TitleScreenEvents : MonoBehaviour
    {
        [SerializeField]
        GameObject title;

        [SerializeField]
        GameObject highScore;

        float time;

        // Use this for initialization
        void Start()
        {
            MusicController.Current.PlayTrack("Main_Title_NoDrums", true);
            AnnouncerController.Current.PlayClip(Announcement.VecWars);
            Player.OnFire += OnFire;
        }

        // Update is called once per frame
        void Update()
        {
            time += Time.deltaTime;
            // Wraps at 20 seconds: below 10 shows the title, above 10 shows the high score, and at
            // exactly 10 neither panel changes.
            time = time % 20;
            if(time < 10)
            {
                title.SetActive(true);
                highScore.SetActive(false);
            }
            else if(time > 10)
            {
                title.SetActive(false);
                highScore.SetActive(true);
            }
        }

        void OnFire()
        {
            // Start Game
            Player.OnFire -= OnFire;
            // Unsubscribing before the load keeps later shots from starting another load.
            SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("Title Screen");
        }
    }
}
