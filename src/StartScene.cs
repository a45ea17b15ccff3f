/*
 * Menu buttons pass their label to OnClicked: "START" loads build index 1, "HELP" loads index 5,
 * and "BACK" loads startScene, which is never assigned and so stays 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class StartScene : MonoBehaviour
{
    private Button button;
    int firstLevelScene = 1, helpScene= 5,startScene;

    public void Start()
    {
        button = GetComponent<Button>();
    }

    // Mouse Event Section
    public void OnClicked(string buttonText)
    {
        if (buttonText == "START")
        {
            SceneManager.LoadScene(firstLevelScene);
        }
        if (buttonText == "HELP")
        {
            SceneManager.LoadScene(helpScene);
        }
        if (buttonText == "BACK") {
            SceneManager.LoadScene(startScene);
        }
    }
}
