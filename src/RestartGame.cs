/*
 * Starts hidden; a click saves progress through ScoreManager, sets timeScale back to 1 and reloads
 * the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartGame : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }

    private void OnMouseDown()
    {
        ScoreManager sm = FindObjectOfType<ScoreManager>();
        if (sm != null)
            sm.SaveProgress();  // сохраняем: смерть — это тоже часть прогресса

        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
