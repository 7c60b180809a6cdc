using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Shown between levels; the player's next fire hides it and starts the next level.
    /// </summary>
    public class LevelInterstitial : MonoBehaviour
    {
        private float shownAt;

        void OnEnable()
        {
            shownAt = Time.time;
            Player.OnFire += OnFire;
        }
        void OnDisable()
        {
            Player.OnFire -= OnFire;
        }

        void OnFire()
        {
            // The shot that ends a level is not the next fire.
            if (Time.time > shownAt)
            {
                gameObject.SetActive(false);
                GameManager.Instance.OnNewLevel();
            }
        }
    }
}
