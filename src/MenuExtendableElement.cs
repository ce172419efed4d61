/*
 * Expandable panel entry that sorts taps from drags. A touch start stores its position, and a
 * release within 1% of the screen height of that point reports the element to its
 * MenuPanelManager. Its size comes from the MorphTargets found on this object or its children.
 */
using UnityEngine;

public class MenuExtendableElement : MenuButton 
{
    public MorphTargets ButtonAnimation;
    [HideInInspector]
    public MenuPanelManager _panelManager;
    public Vector3 ElementSize
    {
        get { return ButtonAnimation.MeshSize; }
    }

    void Awake()
    {
        ButtonAnimation = transform.GetComponentInChildren<MorphTargets>();
    }

	void Start () 
    {
	}

    private Vector3 startPosition = Vector3.zero;
    private float touchStartTime = 0;

	void Update () 
    {
	}
	
    public override void OnTouch()
    {
    }

    public override void OnTouch(Vector3 position)
    {
        startPosition = position;
        touchStartTime = Time.time;
    }

    public override void OnTouchEnd(Vector3 position)
    {
        // On a 1080-pixel-high screen, a release must land within 10.8 pixels of the start. Longer
        // moves count as scrolling.
        if ((position - startPosition).magnitude < Screen.height * 0.01f)
        {
            _panelManager.ElementTouched(this);
        }
    }

}
