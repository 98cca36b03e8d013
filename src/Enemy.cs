/*
 * Moves an enemy straight down every frame and handles both ways it ends: reaching bottomLimit
 * costs the player one health, while a ball hit plays hit and death effects, drops an XP orb, adds
 * a kill to ScoreManager and removes the enemy. Its speed comes from the spawner through SetStats.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [Header("Movement")]
    public float speed = 2.0f;
    public float bottomLimit = -6.0f;

    [Header("Effects / Audio")]
    public GameObject hitEffectPrefab;
    public GameObject deathEffectPrefab;
    public AudioClip hitSound;
    public AudioClip deathSound;

    [Header("Loot")]
    public GameObject xpOrbPrefab;
    private PlayerController player;

    void Start()
    {
        player = FindObjectOfType<PlayerController>();
    }

    public void SetStats(float hp, float spd)
    {
        speed = spd;
    }

    void Update()
    {
        transform.Translate(Vector2.down * speed * Time.deltaTime);

        // Checked after moving, so the enemy is removed on the first frame its y is at or below
        // bottomLimit, -6 by default.
        if (transform.position.y <= bottomLimit)
        {
            if (player != null)
                player.TakeDamage(1);

            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            Vector2 contactPos = collision.GetContact(0).point;

            if (hitEffectPrefab != null)
            {
                GameObject fx = Instantiate(hitEffectPrefab, contactPos, Quaternion.identity);
                // Effect instances are destroyed on a timer so they do not pile up in the scene.
                Destroy(fx, 1.5f);
            }

            if (hitSound != null)
                AudioSource.PlayClipAtPoint(hitSound, contactPos, 0.5f);

            if (deathEffectPrefab != null)
            {
                GameObject deathFx = Instantiate(deathEffectPrefab, transform.position, Quaternion.identity);
                Destroy(deathFx, 2.0f);
            }

            if (deathSound != null)
                AudioSource.PlayClipAtPoint(deathSound, transform.position, 0.8f);

            int minute = Mathf.FloorToInt(Time.time / 60f);
            // XP grows by 10 per whole minute of Time.time: at 150 s, minute is 2 and the orb is
            // worth 30.
            int xpAmount = 10 + (minute * 10);

            // --- XP-шарик выпадает сразу (без задержки!) ---
            if (xpOrbPrefab != null)
            {
                XPOrb orb = Instantiate(xpOrbPrefab, transform.position, Quaternion.identity).GetComponent<XPOrb>();
                // If the prefab has no XPOrb component, the orb keeps whatever value it already
                // has.
                if (orb != null)
                    orb.xpValue = xpAmount;
            }

            ScoreManager sm = FindObjectOfType<ScoreManager>();
            if (sm != null)
                sm.AddKill();

            Destroy(gameObject);
        }
    }
}
