using System;
using UnityEngine;

/// <summary>
/// The saved game, kept in PlayerPrefs under plain keys. The first use loads it.
/// </summary>
public static class UserData
{
    public static int coins;
    public static int chosenCharacterIndex;
    /// <summary>
    /// Index 0..2 into the difficulty tables.
    /// </summary>
    public static int difficultyLevel;
    public static bool firstTime = true;
    /// <summary>
    /// Coins and points of the last run, for the summary screen.
    /// </summary>
    public static int raceCoins;
    public static int racePoints;

    public static int upgradeLevel_energy;
    public static int upgradeLevel_multiplier;
    public static int upgradeLevel_bonusLevel;
    /// <summary>
    /// Immortality charges left.
    /// </summary>
    public static int upgradeLevel_immortal;
    /// <summary>
    /// Revive diamonds left.
    /// </summary>
    public static int upgradeLevel_diamonds;

    /// <summary>
    /// Raised by Save.
    /// </summary>
    public static event Action OnDataChange;

    /// <summary>
    /// Coins credited by EIT_COINPACK_1..4.
    /// </summary>
    public static readonly int[] CoinPackCoins = new int[] { 1000, 3000, 7500, 20000 };

    /// <summary>
    /// Robots whose ownership is saved; robot 0 is owned from the start.
    /// </summary>
    private const int CharacterSlots = 32;
    private static bool[] ownedCharacters = new bool[CharacterSlots];

    /// <summary>
    /// Gear tiers 1..3: owned[tier] and the one tier in use (0 = none).
    /// </summary>
    private static bool[] aquagearOwned = new bool[4];
    private static bool[] jetpackOwned = new bool[4];
    private static int aquagearUsed;
    private static int jetpackUsed;

    static UserData()
    {
        Load();
    }

    public static void Load()
    {
        coins = PlayerPrefs.GetInt("coins", 0);
        chosenCharacterIndex = PlayerPrefs.GetInt("chosenCharacterIndex", 0);
        difficultyLevel = PlayerPrefs.GetInt("difficultyLevel", 0);
        firstTime = PlayerPrefs.GetInt("firstTime", 1) == 1;
        raceCoins = PlayerPrefs.GetInt("raceCoins", 0);
        racePoints = PlayerPrefs.GetInt("racePoints", 0);
        upgradeLevel_energy = PlayerPrefs.GetInt("upgradeLevel_energy", 0);
        upgradeLevel_multiplier = PlayerPrefs.GetInt("upgradeLevel_multiplier", 0);
        upgradeLevel_bonusLevel = PlayerPrefs.GetInt("upgradeLevel_bonusLevel", 0);
        upgradeLevel_immortal = PlayerPrefs.GetInt("upgradeLevel_immortal", 0);
        upgradeLevel_diamonds = PlayerPrefs.GetInt("upgradeLevel_diamonds", 0);

        for (int i = 0; i < CharacterSlots; i++)
        {
            ownedCharacters[i] = PlayerPrefs.GetInt("character_owned_" + i, i == 0 ? 1 : 0) == 1;
        }
        for (int tier = 1; tier <= 3; tier++)
        {
            aquagearOwned[tier] = PlayerPrefs.GetInt("aquagear_owned_" + tier, 0) == 1;
            jetpackOwned[tier] = PlayerPrefs.GetInt("jetpack_owned_" + tier, 0) == 1;
        }
        aquagearUsed = PlayerPrefs.GetInt("aquagear_used", 0);
        jetpackUsed = PlayerPrefs.GetInt("jetpack_used", 0);
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.SetInt("chosenCharacterIndex", chosenCharacterIndex);
        PlayerPrefs.SetInt("difficultyLevel", difficultyLevel);
        PlayerPrefs.SetInt("firstTime", firstTime ? 1 : 0);
        PlayerPrefs.SetInt("raceCoins", raceCoins);
        PlayerPrefs.SetInt("racePoints", racePoints);
        PlayerPrefs.SetInt("upgradeLevel_energy", upgradeLevel_energy);
        PlayerPrefs.SetInt("upgradeLevel_multiplier", upgradeLevel_multiplier);
        PlayerPrefs.SetInt("upgradeLevel_bonusLevel", upgradeLevel_bonusLevel);
        PlayerPrefs.SetInt("upgradeLevel_immortal", upgradeLevel_immortal);
        PlayerPrefs.SetInt("upgradeLevel_diamonds", upgradeLevel_diamonds);

        for (int i = 0; i < CharacterSlots; i++)
        {
            PlayerPrefs.SetInt("character_owned_" + i, ownedCharacters[i] ? 1 : 0);
        }
        for (int tier = 1; tier <= 3; tier++)
        {
            PlayerPrefs.SetInt("aquagear_owned_" + tier, aquagearOwned[tier] ? 1 : 0);
            PlayerPrefs.SetInt("jetpack_owned_" + tier, jetpackOwned[tier] ? 1 : 0);
        }
        PlayerPrefs.SetInt("aquagear_used", aquagearUsed);
        PlayerPrefs.SetInt("jetpack_used", jetpackUsed);

        PlayerPrefs.Save();

        if (OnDataChange != null)
            OnDataChange();
    }

    /// <summary>
    /// Wipes the saved game and saves the defaults: robot 0 owned, first time.
    /// </summary>
    public static void Reset()
    {
        PlayerPrefs.DeleteAll();

        coins = 0;
        chosenCharacterIndex = 0;
        difficultyLevel = 0;
        firstTime = true;
        raceCoins = 0;
        racePoints = 0;
        upgradeLevel_energy = 0;
        upgradeLevel_multiplier = 0;
        upgradeLevel_bonusLevel = 0;
        upgradeLevel_immortal = 0;
        upgradeLevel_diamonds = 0;

        for (int i = 0; i < CharacterSlots; i++)
        {
            ownedCharacters[i] = i == 0;
        }
        for (int tier = 1; tier <= 3; tier++)
        {
            aquagearOwned[tier] = false;
            jetpackOwned[tier] = false;
        }
        aquagearUsed = 0;
        jetpackUsed = 0;

        // The achievements in memory are read again from the wiped prefs, so a later save
        // does not write the old progress back.
        if (AchievementLibrary.dict != null)
            AchievementLibrary.Load();

        Save();
    }

    public static bool IsCharacterOwned()
    {
        if (chosenCharacterIndex < 0 || chosenCharacterIndex >= CharacterSlots)
            return false;
        return ownedCharacters[chosenCharacterIndex];
    }

    public static void OwnCharacter()
    {
        if (chosenCharacterIndex < 0 || chosenCharacterIndex >= CharacterSlots)
        {
            Debug.LogError("UserData: no ownership slot for robot " + chosenCharacterIndex);
            return;
        }
        ownedCharacters[chosenCharacterIndex] = true;
    }

    /// <summary>
    /// The level of a levelled item, the used tier of a gear item (0 = none), 0 for coin packs.
    /// </summary>
    public static int GetItemLevel(EItemType type)
    {
        switch (type)
        {
            case EItemType.EIT_ENERGY: return upgradeLevel_energy;
            case EItemType.EIT_MULTIPLIER: return upgradeLevel_multiplier;
            case EItemType.EIT_BONUSLEVEL: return upgradeLevel_bonusLevel;
            case EItemType.EIT_IMMORTAL: return upgradeLevel_immortal;
            case EItemType.EIT_DIAMONDS: return upgradeLevel_diamonds;
            case EItemType.EIT_AQUAGEAR: return aquagearUsed;
            case EItemType.EIT_JETPACK: return jetpackUsed;
            default: return 0;
        }
    }

    /// <summary>
    /// Levelled items take level as their level; gear items use tier level (0 = none); a coin
    /// pack credits its coins and ignores level.
    /// </summary>
    public static void UseItem(EItemType type, int level)
    {
        switch (type)
        {
            case EItemType.EIT_ENERGY: upgradeLevel_energy = level; break;
            case EItemType.EIT_MULTIPLIER: upgradeLevel_multiplier = level; break;
            case EItemType.EIT_BONUSLEVEL: upgradeLevel_bonusLevel = level; break;
            case EItemType.EIT_IMMORTAL: upgradeLevel_immortal = level; break;
            case EItemType.EIT_DIAMONDS: upgradeLevel_diamonds = level; break;
            case EItemType.EIT_AQUAGEAR: aquagearUsed = level; break;
            case EItemType.EIT_JETPACK: jetpackUsed = level; break;
            case EItemType.EIT_COINPACK_1:
            case EItemType.EIT_COINPACK_2:
            case EItemType.EIT_COINPACK_3:
            case EItemType.EIT_COINPACK_4:
                coins += CoinPackCoins[type - EItemType.EIT_COINPACK_1];
                break;
        }
    }

    /// <summary>
    /// Marks a gear tier owned. Other items need nothing: their level is their ownership.
    /// </summary>
    public static void OwnItem(EItemType type, int level)
    {
        bool[] owned = OwnedTiers(type);
        if (owned != null && level >= 1 && level <= 3)
            owned[level] = true;
    }

    public static bool IsItemOwned(EItemType type, int level)
    {
        bool[] owned = OwnedTiers(type);
        if (owned != null)
            return level >= 1 && level <= 3 && owned[level];
        return GetItemLevel(type) >= level;
    }

    public static bool IsItemUsed(EItemType type, int level)
    {
        return GetItemLevel(type) == level;
    }

    private static bool[] OwnedTiers(EItemType type)
    {
        if (type == EItemType.EIT_AQUAGEAR)
            return aquagearOwned;
        if (type == EItemType.EIT_JETPACK)
            return jetpackOwned;
        return null;
    }
}
