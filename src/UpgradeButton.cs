/*
 * A clickable upgrade paid in one of two currencies: the HP upgrade spends XP through
 * ScoreManager, while MaxBalls and Speed spend 2 max health. On success it applies the upgrade to
 * the player and its static bonus, then saves the bonus and max health to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UpgradeButton : MonoBehaviour
{
    public enum Type { HP, MaxBalls, Speed }
    public Type upgradeType;

    public AudioClip buySound;

    private void OnMouseDown()
    {
        PlayerController pc = FindObjectOfType<PlayerController>();
        ScoreManager sm = FindObjectOfType<ScoreManager>();
        if (pc == null) return;

        bool success = false;

        if (upgradeType == Type.HP)      // только HP стоит XP
        {
            if (sm != null && sm.TryBuyUpgrade())
                success = true;
        }
        else // остальные улучшения оплачиваются максимальным HP
        {
            // Requires max health above 1; max health drops by 2 but not below 1, and health is
            // clamped into 1..maxHealth. Example: from max 2 and health 2, both become 1.
            if (pc.maxHealth > 1)
            {
                pc.maxHealth -= 2;
                if (pc.maxHealth < 1) pc.maxHealth = 1;
                if (pc.health > pc.maxHealth) pc.health = pc.maxHealth;
                if (pc.health < 1) pc.health = 1; 
                success = true;
            }
        }

        if (success)
        {
            if (buySound != null)
                AudioSource.PlayClipAtPoint(buySound, transform.position, 0.8f);

            switch (upgradeType)
            {
                case Type.HP:
                    pc.maxHealth += 2;
                    pc.health += 2;
                    PlayerController.persistentHPBonus += 2;
                    PlayerPrefs.SetInt("PlayerHPBonus", PlayerController.persistentHPBonus);
                    break;
                case Type.MaxBalls:
                    PlayerController.persistentMaxBallsBonus += 1;
                    // Recomputed from the base of 5 plus the total bonus, the same way
                    // PlayerController.Start builds it.
                    pc.maxBalls = 5 + PlayerController.persistentMaxBallsBonus;
                    PlayerPrefs.SetInt("PlayerMaxBallsBonus", PlayerController.persistentMaxBallsBonus);
                    break;
                case Type.Speed:
                    PlayerController.persistentSpeedBonus += 0.5f;
                    pc.ballSpeed = 8 + PlayerController.persistentSpeedBonus;
                    PlayerPrefs.SetFloat("PlayerSpeedBonus", PlayerController.persistentSpeedBonus);
                    break;
            }

            // Saved after every purchase, because both currencies change max health.
            PlayerPrefs.SetInt("PlayerMaxHP", pc.maxHealth);
            PlayerPrefs.Save();

            if (sm != null) sm.UpdateUI();
        }
    }
}
