using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a track segment's coins and its power-up pickup. It sits on the segment's child
/// "Collectable"; the four pickups are children of the segment.
/// </summary>
public class CollectableManager : MonoBehaviour
{
    public enum PowerUpType
    {
        None,
        Life,
        BonusLevel,
        DoublePoints,
        CollectAll,
        Magnet,
        Immortality
    }

    public GameObject coinPrefab;
    public GeneratorBox[] coinBoxes;
    public GeneratorBox[] secondSetBoxes;
    public GeneratorBox[] bonusLevelBoxes;

    public Collectable Life;
    public Collectable BonusLevel;
    public Collectable DoublePoints;
    public Collectable CollectAll;

    /// <summary>
    /// Coins made so far, one per slot, reused on every layout.
    /// </summary>
    [NonSerialized]
    private List<GameObject> coins;

    /// <summary>
    /// Places the first set of coins, the second set when twoSetOfCoins, the bonus-level set when
    /// enableBonusLevelCollectable; unused coins are hidden. Then the pickup of powerUp is re-armed
    /// and the other pickups are hidden.
    /// </summary>
    public void SetCollectable(PowerUpType powerUp = PowerUpType.None, bool twoSetOfCoins = false, bool enableBonusLevelCollectable = false)
    {
        if (coins == null)
            coins = new List<GameObject>();

        int used = PlaceCoins(coinBoxes, 0);
        if (twoSetOfCoins)
            used = PlaceCoins(secondSetBoxes, used);
        if (enableBonusLevelCollectable)
            used = PlaceCoins(bonusLevelBoxes, used);
        for (int i = used; i < coins.Count; i++)
        {
            if (coins[i] != null)
                coins[i].SetActive(false);
        }

        ShowPickup(Life, powerUp == PowerUpType.Life);
        ShowPickup(BonusLevel, powerUp == PowerUpType.BonusLevel);
        ShowPickup(DoublePoints, powerUp == PowerUpType.DoublePoints);
        ShowPickup(CollectAll, powerUp == PowerUpType.CollectAll);
    }

    /// <summary>
    /// Places a coin at every slot of the boxes, starting with coin slot first; returns the next
    /// free slot.
    /// </summary>
    private int PlaceCoins(GeneratorBox[] boxes, int first)
    {
        int slot = first;
        if (boxes == null)
            return slot;
        foreach (GeneratorBox box in boxes)
        {
            if (box == null)
                continue;
            for (int i = 0; i < box.coinsNumber; i++)
            {
                GameObject coin = GetCoin(slot);
                coin.transform.position = box.PositionOf(i);
                Collectable collectable = coin.GetComponent<Collectable>();
                if (collectable != null)
                    collectable.Reset();
                else
                    coin.SetActive(true);
                slot++;
            }
        }
        return slot;
    }

    private GameObject GetCoin(int slot)
    {
        if (slot < coins.Count && coins[slot] != null)
            return coins[slot];

        GameObject coin = Instantiate(coinPrefab) as GameObject;
        // Unity 4's parent setter keeps the world position.
        coin.transform.parent = transform;
        if (slot < coins.Count)
            coins[slot] = coin;
        else
            coins.Add(coin);
        return coin;
    }

    private static void ShowPickup(Collectable pickup, bool chosen)
    {
        if (pickup == null)
            return;
        if (chosen)
            pickup.Reset();
        else
            pickup.gameObject.SetActive(false);
    }
}
