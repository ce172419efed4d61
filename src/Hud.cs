using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The run's HUD. One Hud sits in the game scene and holds the TextMeshes; the static members
/// find it when needed and change nothing visible when there is none.
/// </summary>
public class Hud : MonoBehaviour
{
    public static int Coins;
    public static int Score;
    public static int AchievementsMultiplier;

    public TextMesh CoinsText;
    public TextMesh ScoreText;
    public TextMesh LivesText;
    public TextMesh PowerUpsText;
    public GameObject HudRoot;
    public DeathCounter deathCounter;

    private static Hud instance;

    private bool died;
    private int life;
    private int maxLife;
    /// <summary>
    /// Power-ups shown, in the order they came, with their seconds left.
    /// </summary>
    private List<CollectableManager.PowerUpType> powerUps = new List<CollectableManager.PowerUpType>();
    private Dictionary<CollectableManager.PowerUpType, float> timers = new Dictionary<CollectableManager.PowerUpType, float>();
    private Dictionary<CollectableManager.PowerUpType, CollectableManager.PowerUpType> labels = new Dictionary<CollectableManager.PowerUpType, CollectableManager.PowerUpType>();

    private static Hud Find()
    {
        if (instance == null)
            instance = (Hud)FindObjectOfType(typeof(Hud));
        return instance;
    }

    public static void AddCoin()
    {
        Coins += 1;
        UpdateHud();
    }

    public static void AddPoints()
    {
        GameManager gameManager = SingletonBehaviour<GameManager>.Instance;
        Score += 10 * (gameManager != null ? gameManager.PointMultiplier : 1);
        UpdateHud();
    }

    /// <summary>
    /// The heart effect has reached the bar: it is removed.
    /// </summary>
    public static void AddHeart(Transform heart, bool unused)
    {
        if (heart != null)
            Destroy(heart.gameObject);
        UpdateHud();
    }

    public static void RemoveHeart()
    {
        UpdateHud();
    }

    public static void UpdatePlayerStats(bool died, int life, int maxLife)
    {
        Hud hud = Find();
        if (hud == null)
            return;
        hud.died = died;
        hud.life = life;
        hud.maxLife = maxLife;
        hud.Refresh();
    }

    public static void RemoveHeartBar()
    {
        Hud hud = Find();
        if (hud != null && hud.LivesText != null)
            hud.LivesText.gameObject.SetActive(false);
    }

    public static void ResetHeartBar()
    {
        Hud hud = Find();
        if (hud == null)
            return;
        if (hud.LivesText != null)
            hud.LivesText.gameObject.SetActive(true);
        hud.Refresh();
    }

    public static void AddPowerUp(CollectableManager.PowerUpType type, float seconds)
    {
        Hud hud = Find();
        if (hud != null)
            hud.labels[Slot(type)] = type;
        SetTimer(type, seconds);
    }

    /// <summary>
    /// The magnet shares the BonusLevel slot: CharacterManager counts it down and clears it there.
    /// </summary>
    private static CollectableManager.PowerUpType Slot(CollectableManager.PowerUpType type)
    {
        return type == CollectableManager.PowerUpType.Magnet ? CollectableManager.PowerUpType.BonusLevel : type;
    }

    /// <summary>
    /// Sets the seconds left of a power-up, adding it at the end when it is not shown yet.
    /// </summary>
    public static void SetTimer(CollectableManager.PowerUpType type, float left)
    {
        Hud hud = Find();
        if (hud == null)
            return;
        type = Slot(type);
        if (!hud.powerUps.Contains(type))
            hud.powerUps.Add(type);
        if (!hud.labels.ContainsKey(type))
            hud.labels[type] = type;
        hud.timers[type] = left;
        hud.Refresh();
    }

    public static void RemovePowerUp(CollectableManager.PowerUpType type)
    {
        Hud hud = Find();
        if (hud == null)
            return;
        type = Slot(type);
        hud.powerUps.Remove(type);
        hud.timers.Remove(type);
        hud.labels.Remove(type);
        hud.Refresh();
    }

    public static void UpdateHud()
    {
        Hud hud = Find();
        if (hud != null)
            hud.Refresh();
    }

    public static void ShowHud()
    {
        Hud hud = Find();
        if (hud != null && hud.HudRoot != null)
            hud.HudRoot.SetActive(true);
    }

    /// <summary>
    /// Offers a revive, or diamonds to buy when none are left.
    /// </summary>
    public static void ShowReviveScreen()
    {
        Hud hud = Find();
        if (hud != null && hud.deathCounter != null)
            hud.deathCounter.OnShow(UserData.upgradeLevel_diamonds <= 0);
    }

    /// <summary>
    /// A diamond was bought during the run: it is credited, and PlayerMove.Revive spends it.
    /// </summary>
    public static void Revive()
    {
        UserData.upgradeLevel_diamonds += 1;
        Hud hud = Find();
        if (hud != null && hud.deathCounter != null)
            hud.deathCounter.OnHide();
        SingletonBehaviour<PlayerMove>.Instance.Revive();
    }

    private void Refresh()
    {
        if (CoinsText != null)
            CoinsText.text = Coins.ToString();
        if (ScoreText != null)
            ScoreText.text = Score.ToString();
        if (LivesText != null)
            LivesText.text = died ? string.Empty : "Lives " + life + "/" + maxLife;
        if (PowerUpsText != null)
        {
            StringBuilder lines = new StringBuilder();
            foreach (CollectableManager.PowerUpType type in powerUps)
            {
                if (lines.Length > 0)
                    lines.Append("\n");
                lines.Append(labels[type].ToString()).Append(" ").Append(timers[type].ToString("0.0", CultureInfo.InvariantCulture));
            }
            PowerUpsText.text = lines.ToString();
        }
    }
}
