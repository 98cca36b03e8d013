/*
 * Moves the player from keyboard input, turns it toward the mouse, draws a one-bounce aim line and
 * fires balls while the left button is held. Caught balls return through ReFireBall, and a lost
 * ball triggers a replacement shot after respawnDelay. Max health, ball limit and ball speed are
 * built from PlayerPrefs and the static bonus fields that UpgradeButton and ScoreManager also
 * change; at zero health time stops and the game-over screen appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 7f;
    public float ballSpeed = 8f;
    public float respawnDelay = 1f; 
    public int maxBalls = 5;
    
    public float lineMaxDist = 12f;
    public float reflectLength = 2.5f;

    [Header("Shooting")]
    public GameObject ballPrefab;
    public Transform shootPoint;

    [Header("Trajectory Line")]
    public LineRenderer lineRenderer;

    [Header("Health")]
    public int health = 5;
    public int maxHealth = 5;

    [Header("Game Over")]
    public GameObject gameOverScreen;

    [Header("Sound")]
    public AudioClip damageSound;

    private Rigidbody2D rb;
    private float nextFire = 0f;
    private float h;
    private float v;

    private ScoreManager sm;
    /// <summary>
    /// Static so upgrades and resets can change them without a reference; Start overwrites them
    /// from PlayerPrefs every time the scene loads.
    /// </summary>
    public static int persistentHPBonus = 0;
    public static int persistentMaxBallsBonus = 0;
    public static float persistentSpeedBonus = 0f;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sm = FindObjectOfType<ScoreManager>();

        persistentHPBonus = PlayerPrefs.GetInt("PlayerHPBonus", 0);
        persistentMaxBallsBonus = PlayerPrefs.GetInt("PlayerMaxBallsBonus", 0);
        persistentSpeedBonus = PlayerPrefs.GetFloat("PlayerSpeedBonus", 0f);

        // A saved PlayerMaxHP takes priority because it can differ from 5 plus the bonus, since
        // the MaxBalls and Speed upgrades spend max health.
        if (PlayerPrefs.HasKey("PlayerMaxHP"))
            maxHealth = PlayerPrefs.GetInt("PlayerMaxHP");
        else
            maxHealth = 5 + persistentHPBonus;

        health = maxHealth;
        maxBalls = 5 + persistentMaxBallsBonus;
        ballSpeed = 8 + persistentSpeedBonus;

        if (lineRenderer != null)
            lineRenderer.positionCount = 3;

        StartCoroutine(DelayedShoot());
    }

    void Update()
    {
        h = Input.GetAxisRaw("Horizontal");
        v = Input.GetAxisRaw("Vertical");

        Vector2 lookDir = ((Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position)).normalized;
        // Minus 90 degrees because shots leave along the local up axis while Atan2 measures from
        // the x axis: a mouse straight above gives 90 - 90 = 0.
        float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;
        rb.rotation = angle;

        DrawTrajectory();

        if (Input.GetMouseButton(0) && Time.time >= nextFire)
        {
            Shoot();
            // Allows one shot attempt every 0.2 s; Shoot may still refuse once maxBalls balls
            // exist.
            nextFire = Time.time + 0.2f;
        }

        if (sm != null)
            sm.UpdateUI();
    }

    void FixedUpdate()
    {
        Vector2 input = new Vector2(h, v).normalized;
        rb.linearVelocity = input * moveSpeed;
    }

    int CountActiveBalls() => GameObject.FindGameObjectsWithTag("Ball").Length;

    void Shoot()
    {
        if (CountActiveBalls() >= maxBalls) return;

        // Spawns 0.2 units ahead of shootPoint, the same origin DrawTrajectory uses for the aim
        // line.
        Vector2 spawnPos = (Vector2)shootPoint.position + ((Vector2)shootPoint.up * 0.2f);
        GameObject ballObj = Instantiate(ballPrefab, spawnPos, shootPoint.rotation);

        Ball ball = ballObj.GetComponent<Ball>();
        if (ball != null)
            ball.constantSpeed = ballSpeed;

        ballObj.GetComponent<Rigidbody2D>().linearVelocity = (Vector2)shootPoint.up * ballSpeed;
    }

    public void ReFireBall(GameObject ballObj)
    {
        Ball ball = ballObj.GetComponent<Ball>();
        if (ball != null)
        {
            ball.caught = false;
            ball.constantSpeed = ballSpeed;
        }

        Vector2 newPos = (Vector2)shootPoint.position + ((Vector2)shootPoint.up * 0.2f);
        ballObj.transform.position = newPos;

        Rigidbody2D ballRb = ballObj.GetComponent<Rigidbody2D>();
        ballRb.linearVelocity = Vector2.zero;
        // Spin is cleared, then the ball leaves the shoot point along shootPoint.up at ballSpeed.
        ballRb.angularVelocity = 0f;
        ballRb.linearVelocity = (Vector2)shootPoint.up * ballSpeed;
    }

    public void OnBallLost()
    {
        StartCoroutine(DelayedShoot());
    }

    IEnumerator DelayedShoot()
    {
        yield return new WaitForSeconds(respawnDelay);
        Shoot();
    }

    public void TakeDamage(int dmg)
    {
        if (damageSound != null)
            AudioSource.PlayClipAtPoint(damageSound, transform.position, 1.0f);

        health -= dmg;
        if (sm != null) 
            sm.UpdateUI();

        if (health <= 0)
        {
            // Health is clamped at 0, and a timeScale of 0 halts physics and time-based motion
            // until RestartGame sets it back to 1.
            health = 0;
            Time.timeScale = 0f;
            if (gameOverScreen != null)
                gameOverScreen.SetActive(true);

            // Saved here so max health spent on upgrades carries over past a death.
            PlayerPrefs.SetInt("PlayerMaxHP", maxHealth);
            PlayerPrefs.Save();
        }
    }

    void DrawTrajectory()
    {
        if (lineRenderer == null || shootPoint == null) return;

        Vector2 origin = (Vector2)shootPoint.position + ((Vector2)shootPoint.up * 0.2f);
        Vector2 dir = shootPoint.up;

        lineRenderer.positionCount = 3;
        lineRenderer.SetPosition(0, origin);

        // Mask of every layer except Player, so the aim ray does not stop on the player's own
        // collider.
        int collideWithout = ~LayerMask.GetMask("Player");
        RaycastHit2D hit = Physics2D.Raycast(origin, dir, lineMaxDist, collideWithout);

        if (hit.collider != null)
        {
            lineRenderer.SetPosition(1, hit.point);
            Vector2 reflectDir = Vector2.Reflect(dir, hit.normal);
            // The third point shows the bounce: the ray is mirrored about the hit normal and drawn
            // reflectLength units long.
            lineRenderer.SetPosition(2, hit.point + (reflectDir * reflectLength));
        }
        else
        {
            Vector2 endPos = origin + (dir * lineMaxDist);
            lineRenderer.SetPosition(1, endPos);
            // Without a hit the last two points coincide, so the line looks straight.
            lineRenderer.SetPosition(2, endPos);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            TakeDamage(1);
            Destroy(collision.gameObject);
        }
    }
}
