using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides a menu element by its direct children. The element's own object stays
/// active, so the components on it keep working and stay findable.
/// </summary>
public class MenuShowHide : MonoBehaviour
{
    public Dictionary<string, Action> onShowAtions = new Dictionary<string, Action>();
    public Dictionary<string, Action> onHideAtions = new Dictionary<string, Action>();
    public bool Shown;

    public void Show(Action done = null)
    {
        SetChildrenActive(true);
        Shown = true;
        Run(onShowAtions, done);
    }

    public void Hide(Action done = null)
    {
        SetChildrenActive(false);
        Shown = false;
        Run(onHideAtions, done);
    }

    private void SetChildrenActive(bool active)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in transform)
            children.Add(child);
        foreach (Transform child in children)
            child.gameObject.SetActive(active);
    }

    private static void Run(Dictionary<string, Action> actions, Action done)
    {
        foreach (Action action in new List<Action>(actions.Values))
            action();
        if (done != null)
            done();
    }
}
