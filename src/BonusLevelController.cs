using UnityEngine;

public class BonusLevelController : MonoBehaviour
{
    /// <summary>
    /// Time into the bonus level's animation loop; WorldManager advances and wraps it.
    /// </summary>
    public static float animationTime;
}
