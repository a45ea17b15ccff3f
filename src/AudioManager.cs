/*
 * Keeps one music player alive across scene loads and picks its clip by build index minus
 * level_BGM_Index, so scene 1 plays levelBGM[0]. Awake keeps only the first instance and starts
 * its clip; Update polls the active scene and swaps clips when the index changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    [SerializeField] AudioClip[] levelBGM;
    AudioSource bgm;
    int currentSceneIndex;

    int level_BGM_Index = 1;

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
        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        awakeSceneIndex = currentSceneIndex;

        bgm.clip = levelBGM[currentSceneIndex - level_BGM_Index];
        bgm.Play();

        if (currentSceneIndex != awakeSceneIndex) {
            Destroy(this.gameObject);
        }
    }
    void Update() {
        if (SceneManager.GetActiveScene().buildIndex != currentSceneIndex) {
            currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

            // If the offset index runs past the array end, the current clip keeps playing and no
            // out-of-range index is read.
            if (currentSceneIndex - level_BGM_Index < levelBGM.Length) {
                bgm.clip = levelBGM[currentSceneIndex - level_BGM_Index];
                bgm.Play();
            }
        }
    }

    static AudioManager instance;
    int awakeSceneIndex;
}
