using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A trigger entry destroys the found Animator while it is there; after that, one entry fires "Ending" on
/// the exit's own Animator.
/// </summary>
public class LevelExit : MonoBehaviour
{
    [SerializeField] Animator coins;
    Animator myAnimator;
    void Start()
    {
        myAnimator = GetComponent<Animator>();
        // Takes the first Animator found in the scene.
        coins = FindObjectOfType<Animator>();
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (coins != null) {
            Destroy(coins);
        }
        else if (myAnimator != null) {
            myAnimator.SetTrigger("Ending");
            myAnimator = null;
        }
    }
}
