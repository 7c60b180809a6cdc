/*
 * Shows the score on the TextMesh. The last ScoreText to wake is Instance, and setting Score
 * rewrites the text.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(TextMesh))]
    public class ScoreText : MonoBehaviour
    {
        public static ScoreText Instance { get; private set; }

        public int Score
        {
            set { GetComponent<TextMesh>().text = value.ToString(); }
        }

        void Awake()
        {
            Instance = this;
        }
    }
}
