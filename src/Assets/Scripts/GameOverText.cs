/*
 * Shows the game-over panel and enables only the child text whose array index equals the
 * GameOverReason value.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class GameOverText : MonoBehaviour
    {
        public GameObject[] texts;
        public void Show(GameOverReason reason)
        {
            for(int i = 0; i < texts.Length; i++)
            {
                texts[i].SetActive(i == (int)reason);
            }
            gameObject.SetActive(true);
        }
    }
}
