/*
 * Singleton that holds references to the shop's ItemController instances, one per upgrade item and
 * coin pack, so they can be reached through SingletonBehaviour<ShopManager>.Instance.
 */
using UnityEngine;

public class ShopManager : SingletonBehaviour<ShopManager>
{
    public ItemController AquaGear;
    public ItemController JetPack;
    public ItemController Immortal;
    public ItemController BonusLevel;
    public ItemController Multiplier;
    public ItemController Energy;

    public ItemController Coinpack1;
    public ItemController CoinPack2;
    public ItemController CoinPack3;
    public ItemController CoinPack4;


    void Start()
    {

    }

    void Update()
    {
    }

    public void UpdateManager()
    {

    }
}
