using UnityEngine;

/// <summary>
/// Tells whether the robot in the picker is owned, and what it costs.
/// </summary>
public class InfoBoard : SingletonBehaviour<InfoBoard>
{
    public TextMesh InfoText;

    /// <summary>
    /// A negative price marks a robot unlocked by achievements, not coins.
    /// </summary>
    public void SetRobotInfo(bool owned, int price, bool unused)
    {
        if (InfoText == null)
            return;
        if (owned)
            InfoText.text = "Owned";
        else if (price < 0)
            InfoText.text = "Unlocked by achievements";
        else
            InfoText.text = price + " coins";
    }
}
