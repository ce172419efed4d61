/*
 * Builds the game's achievement sets and four mission presets in memory, then restores and stores
 * their progress through PlayerPrefs. Load fills dict, keyed by enum value, and MissionPresets,
 * then reads each set's global value, its per-element done flags and the active mission index.
 * Save writes the same keys back and flushes them. IsComplete and GetAchievementSets call Load
 * first when dict is null, but Save needs Load to have run already. Saved keys are built from enum
 * member names, so renaming a member leaves its old progress unread.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's achievements and missions, written here as data. Global values and done flags
/// are saved in PlayerPrefs; local values count one run and are not saved.
/// </summary>
public static class AchievementLibrary
{
    /// <summary>
    /// Key: (int)Achievement.EAchivmentType.
    /// </summary>
    public static Dictionary<int, AchievementSet> dict;
    /// <summary>
    /// Each mission is rows of { set key, element index }.
    /// </summary>
    public static List<int[,]> MissionPresets;
    /// <summary>
    /// Index into MissionPresets; a value equal to MissionPresets.Count means every mission is
    /// finished.
    /// </summary>
    public static int ActiveMission;

    /// <summary>
    /// Enum values are stored as ints so they can serve as dict keys and as cells of the int[,]
    /// mission rows.
    /// </summary>
    private const int COINS = (int)Achievement.EAchivmentType.Coins;
    private const int POWERUP = (int)Achievement.EAchivmentType.Powerup;
    private const int ROLL = (int)Achievement.EAchivmentType.Roll;
    private const int JUMP = (int)Achievement.EAchivmentType.Jump;
    private const int IMMORTALITY_USE = (int)Achievement.EAchivmentType.ImmortalityUse;
    private const int CHARACTER_BUY = (int)Achievement.EAchivmentType.CharacterBuy;
    private const int UPGRADE = (int)Achievement.EAchivmentType.Upgrade;
    private const int BONUS_LEVEL = (int)Achievement.EAchivmentType.BonusLevel;

    /// <summary>
    /// Builds the sets and missions, then reads the saved progress.
    /// </summary>
    public static void Load()
    {
        // A fresh dictionary means calling Load again drops unsaved in-memory progress and rereads
        // PlayerPrefs.
        dict = new Dictionary<int, AchievementSet>();

        AddSet(COINS, new Achievement[] {
            new Achievement("Coin Collector", "", "", "Collect 100 coins", 100, true),
            new Achievement("Coin Hoarder", "", "", "Collect 500 coins", 500, true),
            new Achievement("Coin Tycoon", "", "", "Collect 2000 coins", 2000, true) });
        AddSet(POWERUP, new Achievement[] {
            new Achievement("Powered Up", "", "", "Pick up a power-up", 1, true),
            new Achievement("Power Hungry", "", "", "Pick up 10 power-ups", 10, true) });
        AddSet(ROLL, new Achievement[] {
            new Achievement("Roller", "", "", "Roll 10 times in one run", 10),
            new Achievement("Rolling Thunder", "", "", "Roll 30 times in one run", 30) });
        AddSet(JUMP, new Achievement[] {
            new Achievement("Hopper", "", "", "Jump 10 times in one run", 10),
            new Achievement("High Jumper", "", "", "Jump 30 times in one run", 30) });
        AddSet(IMMORTALITY_USE, new Achievement[] {
            new Achievement("Untouchable", "", "", "Use immortality once", 1, true),
            new Achievement("Invincible", "", "", "Use immortality 5 times", 5, true) });
        AddSet(CHARACTER_BUY, new Achievement[] {
            new Achievement("New Robot", "", "", "Buy a robot", 1, true) });
        AddSet(UPGRADE, new Achievement[] {
            new Achievement("Tinkerer", "", "", "Buy an upgrade", 1),
            new Achievement("Engineer", "", "", "Buy 5 upgrades in one visit", 5) });
        AddSet(BONUS_LEVEL, new Achievement[] {
            new Achievement("Flyer", "", "", "Reach the bonus level", 1, true),
            new Achievement("Frequent Flyer", "", "", "Reach the bonus level 5 times", 5, true) });

        // Each row's second number must be a valid index into that set's Elements, e.g. { COINS, 2
        // } picks "Coin Tycoon"; the order of Add calls is the mission order.
        MissionPresets = new List<int[,]>();
        MissionPresets.Add(new int[,] { { COINS, 0 }, { JUMP, 0 }, { POWERUP, 0 } });
        MissionPresets.Add(new int[,] { { ROLL, 0 }, { UPGRADE, 0 }, { BONUS_LEVEL, 0 } });
        MissionPresets.Add(new int[,] { { COINS, 1 }, { JUMP, 1 }, { CHARACTER_BUY, 0 } });
        MissionPresets.Add(new int[,] { { COINS, 2 }, { ROLL, 1 }, { IMMORTALITY_USE, 0 } });

        foreach (KeyValuePair<int, AchievementSet> pair in dict)
        {
            AchievementSet set = pair.Value;
            // Keys look like "achievement_Coins_value" and "achievement_Coins_0_done"; a missing
            // key reads as 0, so a new player starts with nothing done.
            set.GlobalValue = PlayerPrefs.GetInt(Key(pair.Key) + "_value", 0);
            for (int i = 0; i < set.Elements.Length; i++)
                set.Elements[i].Done = PlayerPrefs.GetInt(Key(pair.Key) + "_" + i + "_done", 0) == 1;
            // Called only after the value and all done flags are restored, so it works on loaded
            // state.
            set.RecalculateAchivments();
        }
        ActiveMission = PlayerPrefs.GetInt("active_mission", 0);
    }

    public static void Save()
    {
        foreach (KeyValuePair<int, AchievementSet> pair in dict)
        {
            AchievementSet set = pair.Value;
            PlayerPrefs.SetInt(Key(pair.Key) + "_value", set.GlobalValue);
            for (int i = 0; i < set.Elements.Length; i++)
                PlayerPrefs.SetInt(Key(pair.Key) + "_" + i + "_done", set.Elements[i].Done ? 1 : 0);
        }
        PlayerPrefs.SetInt("active_mission", ActiveMission);
        // Flushes to disk now instead of relying on a normal application quit.
        PlayerPrefs.Save();
    }

    public static bool IsComplete()
    {
        if (dict == null)
            Load();
        // With the four presets, ActiveMission 4 returns true and 3 returns false.
        return ActiveMission >= MissionPresets.Count;
    }

    /// <summary>
    /// The sets in key order.
    /// </summary>
    public static AchievementSet[] GetAchievementSets()
    {
        if (dict == null)
            Load();
        // Dictionary enumeration order is not guaranteed, so keys are sorted to give a stable
        // order by enum value.
        List<int> keys = new List<int>(dict.Keys);
        keys.Sort();
        AchievementSet[] sets = new AchievementSet[keys.Count];
        for (int i = 0; i < keys.Count; i++)
            sets[i] = dict[keys[i]];
        return sets;
    }

    private static void AddSet(int key, Achievement[] elements)
    {
        AchievementSet set = new AchievementSet();
        // An int that is not a defined enum member would yield its number as the name.
        set.Name = ((Achievement.EAchivmentType)key).ToString();
        set.Elements = elements;
        // Dictionary.Add throws on a duplicate key, so each type may be added only once per Load.
        dict.Add(key, set);
    }

    /// <summary>
    /// PlayerPrefs key prefix of a set, e.g. "achievement_Coins".
    /// </summary>
    private static string Key(int setKey)
    {
        return "achievement_" + ((Achievement.EAchivmentType)setKey).ToString();
    }
}
