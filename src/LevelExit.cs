using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each trigger entry either destroys the found Animator or, once that is gone, fires "Ending".
/// </summary>
public class LevelExit : MonoBehaviour
{
    [SerializeField] Animator coins;
    Animator myAnimator;
    void Start()
    {
        myAnimator = FindObjectOfType<Animator>();
        // Both fields take the same first Animator found in the scene.
        coins = FindObjectOfType<Animator>();
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (coins != null) {
            Destroy(coins);
        }
        else {
            myAnimator.SetTrigger("Ending");
            myAnimator = null;
        }
    }
}
