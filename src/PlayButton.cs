using UnityEngine;

[AddComponentMenu("Menu/Basics/Play")]
public class PlayButton : MenuButton
{
    /// <summary>
    /// Starts the run: the game state turns to Run, the menu hides, the camera flies in from the
    /// menu view and the player starts running.
    /// </summary>
    public override void OnTouch()
    {
        Mark();
        SingletonBehaviour<GameManager>.Instance.State = GameManager.EGameState.Run;
        SingletonBehaviour<GameManager>.Instance.EnableMenu(false);
        Camera.main.GetComponent<SmoothFollow>().SetStartCamera();
        SingletonBehaviour<PlayerMove>.Instance.PlayRunAnimation();
    }
}
