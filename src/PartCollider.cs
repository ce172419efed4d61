using UnityEngine;

/// <summary>
/// Sits on each of the player's part colliders (LeftCollider, FrontCollider, ...) and hands their
/// trigger contacts on to CharacterCollision under the part's own name.
/// </summary>
public class PartCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        SingletonBehaviour<CharacterCollision>.Instance.OnPartCollisionEnter(name, other);
    }

    void OnTriggerStay(Collider other)
    {
        SingletonBehaviour<CharacterCollision>.Instance.OnPartCollisionStay(name, other);
    }
}
