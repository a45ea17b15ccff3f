/*
 * On trigger entry, adds addScore to the session score once, plays the pickup sound at the camera
 * and destroys the coin.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour
{
    [SerializeField] public int addScore = 1;
    [SerializeField] AudioClip coinPickupSFX;

    bool wasCollected = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!wasCollected) {
            FindObjectOfType<GameSession>().AddToScore(addScore);
            wasCollected = true;
        }
        AudioSource.PlayClipAtPoint(coinPickupSFX, Camera.main.transform.position);
        Destroy(gameObject);
    }
}
