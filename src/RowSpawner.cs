/*
 * Spawns rows of enemies at spawnY on a timer that shortens each wave, giving new enemies a speed
 * that grows with the wave count.
 */
using UnityEngine;

public class RowSpawner : MonoBehaviour
{
    public GameObject enemyPrefab;
    public float spawnY = 6f;
    public int rowSize = 8;
    public float spacing = 1.2f;
    [Range(0f, 1f)] public float fillChance = 0.85f;

    // ВСЕ ТВОИ НАСТРОЙКИ СКОРОСТИ РОЖДЕНИЯ И РОСТА СКОРОСТИ:
    public float initialInterval = 3f;
    public float minInterval = 0.8f;
    public float difficultyStep = 0.1f;
    public float startSpeed = 2f;
    public float speedGrowth = 0.15f;

    float timer;
    int wave;

    void Update()
    {
        timer += Time.deltaTime;
        // With the defaults, wave 10 waits 3 - 1.0 = 2 s, and from wave 22 on the interval stays
        // at 0.8 s.
        float interval = Mathf.Max(minInterval, initialInterval - wave * difficultyStep);
        if (timer >= interval)
        {
            SpawnRow();
            timer = 0f;
            wave++;
        }
    }

    void SpawnRow()
    {
        // Centers the row on x = 0: with 8 slots and 1.2 spacing the first sits at -4.2 and the
        // last at 4.2.
        float start = -(rowSize - 1) * spacing / 2f;
        for (int i = 0; i < rowSize; i++)
        {
            if (Random.value < fillChance)
            {
                Vector3 pos = new Vector3(start + i * spacing, spawnY, 1f);
                Enemy e = Instantiate(enemyPrefab, pos, Quaternion.identity).GetComponent<Enemy>();
                float spd = startSpeed + wave * speedGrowth;
                if (e != null) e.SetStats(1f, spd);
            }
        }
    }
}
