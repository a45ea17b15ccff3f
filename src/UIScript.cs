using UnityEngine;
using TMPro;


/// <summary>
/// Persistent HUD that copies lives and score from GameSession every frame.
/// </summary>
public class UIScript : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI livesText;
    [SerializeField] public TextMeshProUGUI scoreText;
    int playerLives, playerScore;
    GameSession gameSession;
    static UIScript instance;

    // Start is called before the first frame update
    void Start()
    {
        // Looked up before the duplicate check, so it finds whichever GameSession survived.
        gameSession = FindObjectOfType<GameSession>();
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            // No return after this, but Destroy only takes effect at frame end, so Update may
            // still run once.
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Read every frame so resets from ReLoadFirstLevel appear with no event.
        playerLives = gameSession.playerLives;
        playerScore = gameSession.playerScore;
        livesText.text = "Lives : " + playerLives.ToString();
        scoreText.text = "Score : " + playerScore.ToString();
    }
}
