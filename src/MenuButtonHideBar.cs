using UnityEngine;


/// <summary>
/// Toggles a MenuShowHide bar on each touch. The button is marked once the bar has finished showing
/// and unmarked once it has finished hiding. Init registers logging actions under fixed keys in the
/// bar's show and hide action tables.
/// </summary>
[AddComponentMenu("Menu/Basics/Hide Bar")]
public class MenuButtonHideBar : MenuButton 
{
    public MenuShowHide bar;

    protected override void Init()
    {
        bar.onShowAtions.Add("Hello World", () => { Debug.Log("Hello world!"); });
        bar.onHideAtions.Add("Bye bye world", () => { Debug.Log("Bye, bye world"); });
    }

	public override void OnTouch () 
    {
        if (!bar.Shown)
            bar.Show(() => { this.Mark(); });
        else
            bar.Hide(() => { this.Unmark(); });
	}
}
