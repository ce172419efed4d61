using UnityEngine;

/// <summary>
/// Takes the progress the game reports and marks achievements and missions done.
/// </summary>
public class ScoreScript : SingletonBehaviour<ScoreScript>
{
    /// <summary>
    /// Adds value to the set of that type: to its global total when global, else to this run's
    /// local value. Reached achievements are marked done, finished missions are passed, and the
    /// library is saved.
    /// </summary>
    public void OnAchivment(Achievement.EAchivmentType type, bool global = false, int value = 1)
    {
        if (AchievementLibrary.dict == null)
            AchievementLibrary.Load();

        AchievementSet set;
        if (!AchievementLibrary.dict.TryGetValue((int)type, out set))
            return;

        set.GameValue += value;
        int current;
        if (global)
        {
            set.GlobalValue += value;
            current = set.GlobalValue;
        }
        else
        {
            set.LocalValue += value;
            current = set.LocalValue;
        }

        Achievement active = set.GetActive(global);
        while (active != null && active.MaxValue <= current)
        {
            set.SetDone(global);
            active = set.GetActive(global);
        }

        while (!AchievementLibrary.IsComplete() && IsMissionDone(AchievementLibrary.MissionPresets[AchievementLibrary.ActiveMission]))
        {
            AchievementLibrary.ActiveMission += 1;
        }

        AchievementLibrary.Save();
    }

    private static bool IsMissionDone(int[,] mission)
    {
        for (int i = 0; i < mission.GetLength(0); i++)
        {
            if (!AchievementLibrary.dict[mission[i, 0]].Elements[mission[i, 1]].Done)
                return false;
        }
        return true;
    }
}
