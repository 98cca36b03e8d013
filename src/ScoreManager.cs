/*
 * Holds kills, XP and the cost of the next XP purchase for the run, and writes the HUD texts.
 * Progress lives in PlayerPrefs: Start loads XP and cost, SaveProgress writes them along with the
 * player's max health and static bonuses, and ResetProgress erases everything and restores the
 * base values. Other scripts report events through AddKill, AddXP and TryBuyUpgrade, and each of
 * these refreshes the HUD.
 */
using UnityEngine;
using TMPro;

public class ScoreManager : MonoBehaviour
{
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI hpText;
    public TextMeshProUGUI ballText;
    public TextMeshProUGUI xpText;

    public int kills = 0;
    public int xp = 0;
    public int nextPurchaseCost = 100;

    PlayerController pc;

    void Start()
    {
        pc = FindObjectOfType<PlayerController>();
        // Загружаем прогресс: XP и стоимость следующей покупки (если первый раз — 0 и 100)
        xp = PlayerPrefs.GetInt("PlayerXP", 0);
        nextPurchaseCost = PlayerPrefs.GetInt("NextCost", 100);
        UpdateUI();
    }

    public void ResetProgress()
    {
        // DeleteAll clears every PlayerPrefs key, not only the ones written here; the base values
        // are then written back so the next Start reads 5 HP and zero bonuses.
        PlayerPrefs.DeleteAll();
        kills = 0;
        xp = 0;
        nextPurchaseCost = 100;
        
        PlayerController.persistentHPBonus = 0;
        PlayerController.persistentMaxBallsBonus = 0;
        PlayerController.persistentSpeedBonus = 0f;

        if (pc != null)
        {
            pc.maxHealth = 5;
            pc.health = 5;
            pc.maxBalls = 5;
            pc.ballSpeed = 8f;
        }

        PlayerPrefs.SetInt("PlayerMaxHP", 5);
        PlayerPrefs.SetInt("PlayerHPBonus", 0);
        PlayerPrefs.SetInt("PlayerMaxBallsBonus", 0);
        PlayerPrefs.SetFloat("PlayerSpeedBonus", 0f);
        PlayerPrefs.Save();

        UpdateUI();
        Debug.Log("ОБНУЛЕНО для другого игрока / теста");
    }

    public void SaveProgress()
    {
        PlayerPrefs.SetInt("PlayerXP", xp);
        PlayerPrefs.SetInt("NextCost", nextPurchaseCost);
        
        // Looks the player up again here instead of using the cached field.
        PlayerController pc = FindObjectOfType<PlayerController>();
        if (pc != null)
        {
            PlayerPrefs.SetInt("PlayerMaxHP", pc.maxHealth);
        }
        
        PlayerPrefs.SetInt("PlayerHPBonus", PlayerController.persistentHPBonus);
        PlayerPrefs.SetInt("PlayerMaxBallsBonus", PlayerController.persistentMaxBallsBonus);
        PlayerPrefs.SetFloat("PlayerSpeedBonus", PlayerController.persistentSpeedBonus);
        
        PlayerPrefs.Save();
    }

    public void AddKill()
    {
        kills++;
        UpdateUI();
    }

    public void AddXP(int amount)
    {
        xp += amount;
        UpdateUI();
    }

    // Покупка улучшения: проверка стоимости и списание XP
    public bool TryBuyUpgrade()
    {
        if (xp >= nextPurchaseCost)
        {
            xp -= nextPurchaseCost;
            // Each purchase raises the price by 100: 100, then 200, then 300.
            nextPurchaseCost += 100;
            UpdateUI();
            return true;
        }
        return false;
    }

    public void UpdateUI()
    {
        // UpdateUI can run before this object's Start, for example from ResetProgress, so the
        // player is looked up on demand.
        if (pc == null) pc = FindObjectOfType<PlayerController>();

        int currentHP = (pc != null) ? pc.health : 0;
        int maxHP = (pc != null) ? pc.maxHealth : 5;
        
        // Считаем шарики на сцене
        int balls = GameObject.FindGameObjectsWithTag("Ball").Length;

        if (scoreText != null) 
            scoreText.text = "SCORE: " + kills;
            
        if (hpText != null) 
        {
            // At zero health or below, the text shows max health marked MAX instead of the current
            // value.
            if (currentHP <= 0 && maxHP > 0)
                hpText.text = "HP: " + maxHP + " (MAX)";
            else
                hpText.text = "HP: " + currentHP + " / " + maxHP;
        }
            
        if (ballText != null) 
            ballText.text = "BALLS: " + balls;
            
        if (xpText != null) 
            xpText.text = "XP: " + xp + " | NEXT: " + nextPurchaseCost;
    }
}
