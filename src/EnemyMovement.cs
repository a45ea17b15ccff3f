/*
 * Walks an enemy at a fixed speed and reverses its speed and facing whenever a trigger contact
 * ends, unless it is touching the Player layer.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
    [SerializeField] float enemyMoveSpeed = 2f;

    Rigidbody2D myRigidbody;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        myRigidbody.velocity = new Vector2(enemyMoveSpeed, 0f);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Debug.Log("트리거트리거");
        if (myRigidbody.IsTouchingLayers(LayerMask.GetMask("Player")))
        {
            return;
        }
        enemyMoveSpeed = -enemyMoveSpeed;
        FlipEnemyFacing();
    }

    void FlipEnemyFacing()
    {
        // Velocity still holds the old direction here, because Update has not yet applied the
        // negated speed, so its negated sign is the new facing.
        transform.localScale = new Vector2 (-Mathf.Sign(myRigidbody.velocity.x), 1f);
    }
}
