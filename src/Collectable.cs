using UnityEngine;

/// <summary>
/// A coin or a pickup on the track. Taken by the player, it hides until Reset.
/// </summary>
public class Collectable : MonoBehaviour
{
    /// <summary>
    /// The effect spawned when the pickup is taken.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// Re-arms the collectable: it shows again.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(true);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player")
            gameObject.SetActive(false);
    }
}
