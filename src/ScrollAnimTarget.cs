/*
 * Holds the current animation name that ItemShopScrollButton instances read and advance.
 */
using UnityEngine;

public class ScrollAnimTarget : MonoBehaviour 
{
    public string currentAnimationName; 
}
