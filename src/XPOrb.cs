/*
 * An XP pickup that is collected when the player comes within pickRadius, adding xpValue through
 * ScoreManager, and that drifts toward the player when closer than 4 units.
 */
using UnityEngine;

public class XPOrb : MonoBehaviour
{
    public float pickRadius = 1.2f;
    public int xpValue = 10; 
    public AudioClip pickupSound;

    private Transform playerTr;

    void Start()
    {
        GameObject pObj = GameObject.FindGameObjectWithTag("Player");
        if (pObj != null)
            playerTr = pObj.transform;
    }

    void Update()
    {
        // Retries the tag lookup every frame until a Player exists, and does nothing until then.
        if (playerTr == null)
        {
            GameObject pObj = GameObject.FindGameObjectWithTag("Player");
            if (pObj != null) playerTr = pObj.transform;
            else return;
        }

        float dist = Vector2.Distance(transform.position, playerTr.position);

        if (dist <= pickRadius)
        {
            if (pickupSound != null)
                AudioSource.PlayClipAtPoint(pickupSound, transform.position, 0.8f);

            ScoreManager sm = FindObjectOfType<ScoreManager>();
            if (sm != null)
                sm.AddXP(xpValue);
                
            Destroy(gameObject);
        }
        else if (dist < 4.0f)
        {
            // Moves at most 3.5 units per second, so it only closes in between 4 units and
            // pickRadius.
            transform.position = Vector2.MoveTowards(transform.position, playerTr.position, Time.deltaTime * 3.5f);
        }
    }
}
