/*
 * Drives the player from Input System messages and per-frame physics: running, sprite flipping,
 * ladder climbing and hazard checks. isAlive and isExit gate Update and every input handler, so
 * the player stops responding after death or at the exit. A death hands off to
 * GameSession.ProcessPlayerDeath, and an "Exit" trigger fades the sprite, fills the panel and
 * loads the next scene after levelLoadDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField] GameObject bullet;
    [SerializeField] AnimationClip animationClip;
    [SerializeField] Transform gun;
    [SerializeField] SpriteRenderer mySpriteRenderer;

    [SerializeField] AudioClip dieSFX;
    [SerializeField] AudioClip jumpSFX;
    [SerializeField] AudioClip exitSFX;
    AudioSource audioSource;

    [SerializeField] float runSpeed = 8f;
    [SerializeField] float jumpSpeed = 20f;
    [SerializeField] float climbSpeed = 7f;
    [SerializeField] Vector2 deathEffect = new Vector2(8f, 20f);

    [SerializeField] float levelLoadDelay = 2.5f;

    Vector2 moveInput;
    Rigidbody2D myRigidbody;
    Animator myAnimator;
    CapsuleCollider2D myBodyCollider;
    BoxCollider2D myFeetCollider;
    bool isAlive = true;
    float gravityScaleStart;
    bool isExit = false;
    float fillSpeed = 1.7f;
    int nextLevel = 1, firstLevel = 1;

    Image panelimage;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
        myAnimator = GetComponent<Animator>();
        myBodyCollider = GetComponent<CapsuleCollider2D>();
        myFeetCollider = GetComponent<BoxCollider2D>();
        gravityScaleStart = myRigidbody.gravityScale;
        panelimage = FindObjectOfType<Image>();
        audioSource = GetComponent<AudioSource>();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // Halting Update after death stops Run and ClimbLadder from overwriting the death launch
        // velocity.
        if (!isAlive || isExit) { return; }

        Run();
        FlipSprite();
        ClimbLadder();
        Die();
    }

    void OnTriggerEnter2D(Collider2D other) {
        // isExit makes the exit sequence start once, even if the trigger fires again.
        if (other.tag == "Exit" && !isExit) {
            isExit = true;
            StartCoroutine(StageExit());
            myAnimator.SetTrigger("Ending");
            StartCoroutine(FillPanel());
            StartCoroutine(LoadNextLevel());
            audioSource.PlayOneShot(exitSFX);
        }
    }

    void OnCollisionEnter2D(Collision2D other) {
        if (other.collider.CompareTag("Bouncing")) {
            Debug.Log("버섯버섯");
            // Velocity is set rather than added, so every bounce has the same height whatever the
            // fall speed; Run restores x on the next frame.
            myRigidbody.velocity = new Vector2(0, 50f);
            audioSource.PlayOneShot(jumpSFX);
        }
    }

    void OnFire(InputValue value)
    {
        if (!isAlive || isExit) { return; }

        // The bullet's direction comes from the player's scale, which Bullet reads in its Start.
        GameObject bulletObject = Instantiate(bullet, gun.position, transform.rotation);
        Animation bulletAnimation = bulletObject.AddComponent<Animation>();
        bulletAnimation.AddClip(animationClip, animationClip.name);
        bulletAnimation.clip = animationClip;
    }

    void OnMove(InputValue value) 
    {
        if (!isAlive || isExit) { return; }

        // Run and ClimbLadder apply the stored value each frame until the next OnMove message
        // replaces it.
        moveInput = value.Get<Vector2>();
        Debug.Log(moveInput);
    }

    void OnJump(InputValue value) {

        if (!isAlive || isExit) { return; }

        if (!value.isPressed)
        {
            return;
        }
        if (myFeetCollider.IsTouchingLayers(LayerMask.GetMask("Ground")))
        {
            Debug.Log("점프점프");
            // The jump is added to the current vertical velocity, so jumping while already rising
            // gives more than jumpSpeed.
            myRigidbody.velocity += new Vector2(0f, jumpSpeed);
        }
        else { return; }
    }

    void Run()
    {
        // Horizontal speed is set straight from input while vertical speed is kept; full right
        // input gives x = 8 with the default runSpeed.
        Vector2 playerVelocity = new Vector2(moveInput.x * runSpeed, myRigidbody.velocity.y);
        myRigidbody.velocity = playerVelocity;

        bool runHasSpeed = Mathf.Abs(myRigidbody.velocity.x) > Mathf.Epsilon;
        myAnimator.SetBool("isRunning", runHasSpeed);
    }

    void FlipSprite()
    {
        if (Mathf.Abs(myRigidbody.velocity.x) > Mathf.Epsilon) {
            transform.localScale = new Vector2(Mathf.Sign(myRigidbody.velocity.x), 1f);
        }
    }

    void ClimbLadder()
    {
        if (myFeetCollider.IsTouchingLayers(LayerMask.GetMask("ClimbLadder")))
        {
            Debug.Log("사다리 발견");
            Vector2 climbVelocity = new Vector2(myRigidbody.velocity.x, moveInput.y * climbSpeed);
            myRigidbody.velocity = climbVelocity;
            // With gravity off, the player holds still on the ladder when moveInput.y is 0; the
            // else branch restores the gravity saved in Start.
            myRigidbody.gravityScale = 0f;

            bool isPlayerMove = Mathf.Abs(myRigidbody.velocity.y) > Mathf.Epsilon;
            myAnimator.SetBool("isClimbing", isPlayerMove);
        }
        else
        {
            myAnimator.SetBool("isClimbing", false);
            myRigidbody.gravityScale = gravityScaleStart;
        }
    }

    void Die()
    {
        if (isAlive && myBodyCollider.IsTouchingLayers(LayerMask.GetMask("Enemies", "Hazards")))
        {
            AudioSource.PlayClipAtPoint(dieSFX, Camera.main.transform.position, 0.8f);
            isAlive = false;
            myAnimator.SetTrigger("Dying");
            // The default (8, 20) launch flings the player, and because Update now returns early,
            // nothing overrides it.
            myRigidbody.velocity = deathEffect;
            FindObjectOfType<GameSession>().ProcessPlayerDeath();
        }
    }

    IEnumerator StageExit() {
        yield return new WaitForSecondsRealtime(0f);
        
        Color newColor = mySpriteRenderer.color;
        // Alpha falls 1.7 per second, so an opaque sprite fades out in about 0.6 seconds.
        while (newColor.a > 0) {
            newColor.a = Mathf.MoveTowards(newColor.a, 0f, fillSpeed * Time.deltaTime);
            mySpriteRenderer.color = newColor;
            yield return null;
        }
    }

    IEnumerator LoadNextLevel() {
        yield return new WaitForSecondsRealtime(levelLoadDelay);
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        int nextSceneIndex = currentSceneIndex + nextLevel;

        panelimage.fillAmount = 0f;

        // The last build index is never loaded from here and wraps to firstLevel: with 6 scenes,
        // leaving scene 4 gives 5, which equals 6 - 1, so scene 1 loads.
        if (nextSceneIndex == SceneManager.sceneCountInBuildSettings -1) {
            nextSceneIndex = firstLevel;
            panelimage.fillAmount = 0f;
        }

        SceneManager.LoadScene(nextSceneIndex);
    }

    IEnumerator FillPanel() {
        // Unlike GameSession's fill, this one starts from the panel's current fill rather than 0.
        float currentFillAmount = panelimage.fillAmount;
        float targetFillAmount = 1f;

        yield return new WaitForSecondsRealtime(1f);
    
        while (currentFillAmount < targetFillAmount) {
            currentFillAmount = Mathf.MoveTowards(currentFillAmount, targetFillAmount, fillSpeed * Time.deltaTime);
            panelimage.fillAmount = currentFillAmount;

            yield return null;
        }

    }
}
