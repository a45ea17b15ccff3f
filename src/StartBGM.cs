/*
 * Plays the AudioSource's own track from the first load and keeps one instance across loads, then
 * destroys itself once the active scene has build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartBGM : MonoBehaviour
{
    [SerializeField] AudioClip levelBGM;
    AudioSource bgm;
    static StartBGM instance;
    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(this.gameObject);
            return;
        }
        bgm = GetComponent<AudioSource>();
        bgm.Play();
    }

    int currentSceneIndex;
    void Update()
    {
        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        if (currentSceneIndex == 1) {
            Destroy(this.gameObject);
        }
    }
}
