using UnityEngine;

/// <summary>
/// The tap area of the revive screen (the DeathCounter). With diamonds a tap spends one to revive;
/// without, it asks the store for diamonds.
/// </summary>
public class ReviveButton : MenuButton
{
    public DeathCounter counter;

    public override void OnTouch()
    {
        if (!SingletonBehaviour<PlayerMove>.Instance.IsDead)
            return;
        if (counter.NoDiamonds)
        {
            PurchasesManager.Buy1(EItemType.EIT_DIAMONDS);
        }
        else
        {
            counter.OnHide();
            SingletonBehaviour<PlayerMove>.Instance.Revive();
        }
    }
}
