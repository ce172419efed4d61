/*
 * Serializable power-up spawn settings, with prefab slots and float chances, and a small generic
 * two-value holder.
 */
using UnityEngine;

[System.Serializable]
public class PowerUps
{
	public bool IsTowerSpawn = false;
    public GameObject PrefabPowerUpLife = null;
    public GameObject PrefabPowerUpBonus = null;
    public GameObject PrefabCollectAll = null;
    public GameObject PrefabDoublePoints = null;
    public GameObject PrefabTower = null;
    /// <summary>
    /// The four per-type values ascend, ending at 1.
    /// </summary>
    public float Probability = 0.1f;
    public float LifeSpawnProbability = 0.25f;
    public float BonusLevelSpawnProbability = 0.5f;
    public float DoublePointsSpawnProbability = 0.75f;
    public float CollectAllSpawnProbability = 1f;
	public float[] TowerSpawnProbability = {0f, 0.5f, 0.8f};
}

public class Pair<T>
{
    public Pair() { }

    public Pair(T f, T s)
    {
        First = f;
        Second = s;
    }


    public T First;
    public T Second;

    /// <summary>
    /// Returns a new pair with the values exchanged and leaves this one unchanged.
    /// </summary>
    public Pair<T> Swap()
    {
        return new Pair<T>
        {
            First = this.Second,
            Second = this.First
        };
    }
};
