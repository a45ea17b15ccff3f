/*
 * Keeps lives and score across scene loads and runs the death sequence. Awake keeps the first
 * GameSession and marks the first Canvas persistent. ProcessPlayerDeath either takes a life and
 * reloads the current scene, or on the last life loads firstLevel and resets lives to 3 and score
 * to 0. Both paths start the panel fill and the delayed load together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GameSession : MonoBehaviour
{
    [SerializeField] public int playerLives = 3;
    [SerializeField] float levelLoadDelay = 3f;
    public int playerScore;

    float fillSpeed = 1.7f;
    int currentSceneIndex;
    Animator myAnimator;
    Image panelimage;

    int firstLevel = 1, level_BGM_Index = 1;
    
    void Awake() {
        panelimage = FindObjectOfType<Image>();
        int numGameSession = FindObjectsOfType<GameSession>().Length;

        myAnimator = FindObjectOfType<Animator>();

        if (numGameSession > 1) {
            Destroy(gameObject);
        }
        else {
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(FindObjectOfType<Canvas>());
        }
    }

    public void AddToScore(int addScore)
    {
        playerScore += addScore;
    }

    public void ProcessPlayerDeath() {
        // With 3 lives, the deaths at 3 and 2 each take a life, and the death at 1 restarts from
        // the first level.
        if (playerLives > 1) {
            TakeLife();
        }
        else
        {
            CallReLoadFirstLevel();
        }
    }

    void TakeLife() {
        --playerLives;
        StartCoroutine(PlusFillPanel());
        StartCoroutine(ReLoadLevel());
    }

    void CallReLoadFirstLevel() {
        StartCoroutine(PlusFillPanel());
        StartCoroutine(ReLoadFirstLevel());
    }

    IEnumerator PlusFillPanel(){
        float startFillAmount = 0f;
        float targetFillAmount = 1f;

        panelimage.fillAmount = startFillAmount;
        
        // Filling starts after one real second and rises 1.7 per second, so it completes about 1.6
        // seconds in, before the default 3-second load delay.
        yield return new WaitForSecondsRealtime(1f);

        while(startFillAmount < targetFillAmount){
            startFillAmount = Mathf.MoveTowards(startFillAmount, targetFillAmount, fillSpeed * Time.deltaTime);
            panelimage.fillAmount = startFillAmount;

            yield return null;
        }
        
    }

    IEnumerator ReLoadLevel() {
        yield return new WaitForSecondsRealtime(levelLoadDelay);
        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        SceneManager.LoadScene(currentSceneIndex);
        panelimage.fillAmount = 0f;

    }

    IEnumerator ReLoadFirstLevel() {
        yield return new WaitForSecondsRealtime(levelLoadDelay);
        SceneManager.LoadScene(firstLevel);
        playerLives = 3;
        playerScore = 0;
        panelimage.fillAmount = 0f;
    }

}
