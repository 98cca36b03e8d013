/*
 * Makes a sprite shimmer: its alpha swings between minAlpha and maxAlpha while its scale pulses
 * around 1.
 */
using UnityEngine;

public class XPGlow : MonoBehaviour
{
    private SpriteRenderer sr;
    public float shimmerSpeed = 4f;
    public float minAlpha = 0.5f;
    public float maxAlpha = 1f;
    public float pulseScale = 0.1f;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        if (sr == null)
            sr = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        // Значение колеблется от 0 до 1 по пингпонг-кривой
        float t = Mathf.PingPong(Time.time * shimmerSpeed, 1f);
        
        // Меняем прозрачность (alpha) между min и max
        float alpha = Mathf.Lerp(minAlpha, maxAlpha, t);
        Color c = sr.color;
        c.a = alpha;
        sr.color = c;

        // Мягко пульсирует размер
        float scaleVal = 1f + Mathf.Sin(Time.time * shimmerSpeed) * pulseScale;
        transform.localScale = new Vector3(scaleVal, scaleVal, 1f);
    }
}
