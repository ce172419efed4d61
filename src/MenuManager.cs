using UnityEngine;

/// <summary>
/// Switches the menu's elements. The static members reach the scene's MenuManager and do
/// nothing audible or visible when there is none.
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// The element opened when the menu loads; "summary_screen" after a run. Start sets it back
    /// to "main".
    /// </summary>
    public static string startElement = "main";
    public static MenuElement ActiveElement;
    public static MenuButton MarkedButton;

    public AudioSource nextSound;
    public AudioSource backSound;
    public AudioSource blockSound;
    public TextMesh messageText;
    public TextMesh raceCoinsText;
    public TextMesh racePointsText;

    private static MenuManager instance;

    private static MenuManager Find()
    {
        if (instance == null)
            instance = (MenuManager)FindObjectOfType(typeof(MenuManager));
        return instance;
    }

    /// <summary>
    /// Shows the start element and hides the others. The elements' Starts have run first.
    /// </summary>
    void Start()
    {
        instance = this;
        ActiveElement = null;
        foreach (MenuElement element in GetComponentsInChildren<MenuElement>(true))
        {
            MenuShowHide showHide = element.GetComponent<MenuShowHide>();
            if (element.name == startElement)
            {
                showHide.Show();
                ActiveElement = element;
            }
            else
            {
                showHide.Hide();
            }
        }

        if (startElement == "summary_screen")
        {
            if (raceCoinsText != null)
                raceCoinsText.text = UserData.raceCoins.ToString();
            if (racePointsText != null)
                racePointsText.text = UserData.racePoints.ToString();
        }

        startElement = "main";
    }

    /// <summary>
    /// Hides the active element and shows target. Going forward, target remembers the element it
    /// came from; going back (EST_BACK) leaves that chain as it is.
    /// </summary>
    public static void SwitchElement(MenuElement target, ESoundType sound)
    {
        if (target == null)
            return;

        if (ActiveElement != null)
            ActiveElement.GetComponent<MenuShowHide>().Hide();

        if (sound != ESoundType.EST_BACK && target != ActiveElement)
            target.previous = ActiveElement;

        target.GetComponent<MenuShowHide>().Show();
        ActiveElement = target;
        playSound(sound);
    }

    public static void playSound(ESoundType sound)
    {
        MenuManager manager = Find();
        if (manager == null)
            return;

        AudioSource source = null;
        switch (sound)
        {
            case ESoundType.EST_NEXT: source = manager.nextSound; break;
            case ESoundType.EST_BACK: source = manager.backSound; break;
            case ESoundType.EST_BLOCK: source = manager.blockSound; break;
        }
        if (source != null)
            source.Play();
    }

    public static void SetText(string text)
    {
        MenuManager manager = Find();
        if (manager != null && manager.messageText != null)
            manager.messageText.text = text;
    }
}
