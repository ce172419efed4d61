using System;
using UnityEngine;

[Serializable]
public class AchievementSet
{
    /// <summary>
    /// Array containing actual achievements to fulfill
    /// </summary>
    public Achievement[] Elements;
    /// <summary>
    /// Global values, all achivements here are global
    /// </summary>
    public int GlobalValue;
    /// <summary>
    /// Value bound to case in which we are not exiting game during the play
    /// </summary>
    public int LocalValue;
    /// <summary>
    /// Value gathered during play
    /// </summary>
    public int GameValue;
    /// <summary>
    /// Is last global achiement marked as done
    /// </summary>
    public bool IsGlobalDone;
    /// <summary>
    /// is last local achievement marked as done
    /// </summary>
    public bool IsLocalDone;
    /// <summary>
    /// Name of set
    /// </summary>
    [HideInInspector]
    public string Name = string.Empty;
    /// <summary>
    /// Active local achievement
    /// </summary>
    private int _activeLocal = -1;
    /// <summary>
    /// Active global achievement
    /// </summary>
    private int _activeGlobal = -1;
    /// <summary>
    /// Public method for recalculating current achivements
    /// It may change in case of changing values, we also can mark
    /// some achivements as done
    /// </summary>
    public void RecalculateAchivments()
    {
        // Elements must not be null. An empty array leaves both indexes at -1, so both kinds end
        // up done.
        for (int i = 0; i < Elements.Length; i++)
        {
            if (Elements[i].Global)
            {
                // Once an active index is chosen, later elements of that kind are neither checked
                // nor marked Done. An active index kept from an earlier call is not re-checked
                // against a raised value; only Reset clears it.
                if (_activeGlobal == -1)
                {
                    if (Elements[i].MaxValue <= GlobalValue)
                    {
                        Elements[i].Done = true;
                    }
                    else
                    {
                        _activeGlobal = i;
                    }
                }
            }
            else
            {
                if (_activeLocal == -1)
                {
                    if (Elements[i].MaxValue <= LocalValue)
                    {
                        Elements[i].Done = true;
                    }
                    else
                    {
                        _activeLocal = i;
                    }
                }
            }
        }
        // Reached when no element of the kind was left short of its value, including when the kind
        // has no elements at all.
        if (_activeLocal == -1)
        {
            IsLocalDone = true;
        }
        if (_activeGlobal == -1)
        {
            IsGlobalDone = true;
        }
    }
    /// <summary>
    /// Retrieve current active achievements
    /// </summary>
    /// <param name="global">if true - retrieve global achivement, if false - retrieve local
    /// one, default to false</param>
    /// <returns>Achievement reference</returns>
    public Achievement GetActive(bool global = false)
    {
        // Returns null when no achievement of the requested kind is active.
        Achievement result = null;
        if (global)
        {
            if (_activeGlobal != -1)
            {
                result = Elements[_activeGlobal];
            }
        }
        else
        {
            if (_activeLocal != -1)
            {
                result = Elements[_activeLocal];
            }
        }
        return result;
    }
    /// <summary>
    /// Mark achivement as done
    /// </summary>
    /// <param name="global">Is achievement to mark done a global one - default false</param>
    public void SetDone(bool global = false)
    {
        bool isLastOfKind = true;
        //Mark current one
        int active = global ? _activeGlobal : _activeLocal;
        // Requires an active achievement of the requested kind; with index -1 this access throws.
        Elements[active].Done = true;
        //find next one of the global type
        for (int i = active + 1; i < Elements.Length; i++)
        {
            if (Elements[i].Global == global)
            {
                active = i;
                isLastOfKind = false;
                break;
            }
        }
        //We finished the iteration without finding element
        if (isLastOfKind)
        {
            if (global)
            {
                IsGlobalDone = true;
                _activeGlobal = -1;
            }
            else
            {
                IsLocalDone = true;
                _activeLocal = -1;
            }
        }
        else
        {
            // The conditional assignment stores the found index into the field for the requested
            // kind.
            active = global ? _activeGlobal = active : _activeLocal = active;
        }
    }

    /// <summary>
    /// Resetting achivements
    /// </summary>
    internal void Reset()
    {
        // Element Done flags are kept. RecalculateAchivments must run again to choose active
        // achievements.
        GlobalValue = 0;
        LocalValue = 0;
        GameValue = 0;
        IsGlobalDone = false;
        IsLocalDone = false;
        _activeLocal = -1;
        _activeGlobal = -1;
    }
}
