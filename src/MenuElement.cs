/*
 * Node in the menu navigation. Start clears the back link and caches the MenuShowHide that
 * RequireComponent guarantees on the same object.
 */
using UnityEngine;

[AddComponentMenu("Menu/Element & m e")]
[RequireComponent(typeof(MenuShowHide))]

public class MenuElement : MonoBehaviour
{
    public MenuElement previous { get; set; }
    public MenuShowHide menuShowHide { get; set; }

    private void Start()
    {
        previous = null;
        menuShowHide = gameObject.GetComponent<MenuShowHide>();
    }
}
