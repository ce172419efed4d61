using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides a menu element by moving it into view or out of it. Everything under it stays
/// active, so its components keep working and stay findable while it is hidden.
/// </summary>
public class MenuShowHide : MonoBehaviour
{
    public Dictionary<string, Action> onShowAtions = new Dictionary<string, Action>();
    public Dictionary<string, Action> onHideAtions = new Dictionary<string, Action>();
    public bool Shown = true;
    /// <summary>
    /// Where a hidden element goes from its shown place: off the screen.
    /// </summary>
    public Vector3 hiddenOffset = new Vector3(0, 20, 0);
    private Vector3 shownPosition;

    void Awake()
    {
        shownPosition = transform.localPosition;
        if (!Shown)
            transform.localPosition = shownPosition + hiddenOffset;
    }

    public void Show(Action done = null)
    {
        transform.localPosition = shownPosition;
        Shown = true;
        Run(onShowAtions, done);
    }

    public void Hide(Action done = null)
    {
        transform.localPosition = shownPosition + hiddenOffset;
        Shown = false;
        Run(onHideAtions, done);
    }

    private static void Run(Dictionary<string, Action> actions, Action done)
    {
        foreach (Action action in new List<Action>(actions.Values))
            action();
        if (done != null)
            done();
    }
}
