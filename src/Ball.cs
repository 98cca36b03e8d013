/*
 * Keeps a fired ball moving at a fixed speed and routes its collisions: touching the player hands
 * it to PlayerController for re-firing, touching the bottom boundary reports the loss and destroys
 * it, and anything else only spawns a hit effect and sound.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    private Rigidbody2D rb;

    public bool caught = false;
    public float constantSpeed = 8f;

    [Header("Effects")]
    public GameObject hitEffectPrefab;
    public AudioClip hitSound;
    public AudioClip fallSound;

    private PlayerController player;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = FindObjectOfType<PlayerController>();
    }

    void FixedUpdate()
    {
        if (!caught)
        {
            // Only a moving ball is rescaled; a velocity with squared length of 0.01 or less is
            // left as it is, so a stopped ball stays stopped.
            if (rb.linearVelocity.sqrMagnitude > 0.01f)
                rb.linearVelocity = rb.linearVelocity.normalized * constantSpeed;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (caught) return;

        if (collision.gameObject.CompareTag("Player"))
        {
            // Set before ReFireBall so FixedUpdate stops rescaling; ReFireBall clears it again.
            caught = true;
            rb.linearVelocity = Vector2.zero;
            rb.angularVelocity = 0;

            if (player != null)
                player.ReFireBall(gameObject);
        }
        else if (collision.gameObject.CompareTag("BottomBoundary"))
        {
            if (fallSound != null)
                AudioSource.PlayClipAtPoint(fallSound, transform.position, 0.5f);

            if (player != null)
                player.OnBallLost();

            Destroy(gameObject);
        }
        else
        {
            Vector2 pos = collision.GetContact(0).point;

            if (hitEffectPrefab != null)
                Instantiate(hitEffectPrefab, pos, Quaternion.identity);

            if (hitSound != null)
                AudioSource.PlayClipAtPoint(hitSound, pos, 0.3f);
        }
    }
}
