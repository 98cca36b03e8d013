/*
 * Erases all saved progress through ScoreManager on start, then removes its own object.
 */
using UnityEngine;

public class ResetOnce : MonoBehaviour
{
    void Start()
    {
        ScoreManager sm = FindObjectOfType<ScoreManager>();
        if (sm != null)
        {
            sm.ResetProgress();
        }
        Destroy(gameObject);
    }
}
