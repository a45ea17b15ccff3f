/*
 * Moves a projectile sideways at a speed fixed once from the player's facing, and destroys it on
 * any trigger or collision, also destroying trigger objects tagged "Enemy".
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] float bulletSpeed = 5f;

    Rigidbody2D myRigidbody;
    PlayerMovement player;
    float xSpeed;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
        player = FindObjectOfType<PlayerMovement>();
        // The player's localScale.x is ±1 from FlipSprite, so a left-facing player gives -5 with
        // the default speed.
        xSpeed = player.transform.localScale.x * bulletSpeed;

        if (xSpeed < 0f) {
            transform.Rotate(0f, 180f, 0f);
        }
    }

    void Update()
    {
        myRigidbody.velocity = new Vector2(xSpeed, 0);
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Enemy")
        {
            Destroy(other.gameObject);
        }
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D other) {
        Destroy(gameObject);
    }
}
