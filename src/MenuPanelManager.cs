/*
 * Lays out child elements as a vertical stack along local z and animates one of them expanding
 * when tapped. Awake collects the children. Start adds a MenuExtendableElement to each one, wires
 * it back to this manager and stacks the elements. A tap goes through ElementTouched into the
 * UpdatePanel coroutine, which eases the newly tapped element open and the previously open one
 * closed. Each frame it also restacks every element from their current sizes and can scroll the
 * MenuSwipeContent to the tapped one.
 */
using System.Collections;
using UnityEngine;

public class MenuPanelManager : MonoBehaviour
{
    public float ElementStartPosition = 0.75f;
    /// <summary>
    /// ElementSize is the gap between elements, not a size. Each element goes ElementStartPosition
    /// minus earlier sizes and gaps: with a start of 0.75, a gap of 0.75 and a first size of 1, the
    /// second lands at -1.
    /// </summary>
    public float ElementSize = 0.75f;
    public float EnlargedElementSize = 1.5f;
    public float ElementAnimationSpeed = 5;

    public Transform[] Elements;
    private MorphTargets[] _morhps;

    private MenuSwipeContent _contentManager;

    /// <summary>
    /// A value of -1 means no element is expanded.
    /// </summary>
    private int EnlargedElementIndex = -1;
    public bool FocusPanelOnElement = true;
    public Vector3 elementSize = Vector3.zero;

    private void Awake()
    {
        _contentManager = transform.parent.GetComponentInChildren<MenuSwipeContent>();
        Elements = new Transform[transform.childCount];
        for (int i = 0; i < Elements.Length; i++)
        {
            Elements[i] = transform.GetChild(i);
        }
    }

    private void Start()
    {
        float currentZ = ElementStartPosition;
        int currentIndex = 0;
        _morhps = new MorphTargets[Elements.Length];
        foreach (Transform element in Elements)
        {
            Vector3 thePosition = element.localPosition;
            thePosition.z = currentZ;
            element.localPosition = thePosition;
            // ButtonAnimation is read right after AddComponent, which relies on the new
            // component's Awake having already found its MorphTargets.
            MenuExtendableElement mb = element.gameObject.AddComponent<MenuExtendableElement>();
            _morhps[currentIndex] = mb.ButtonAnimation;
            currentIndex++;
            currentZ -= element.GetComponent<MenuExtendableElement>().ElementSize.z + ElementSize;
            mb._panelManager = this;
        }
    }

    private void Update()
    {
        elementSize = Elements[0].GetComponent<MenuExtendableElement>().ElementSize;
    }

    /// <summary>
    /// The growth reached so far carries over as the hide ratio, so an element that was still
    /// opening shrinks from where it stood. The new element starts from 0.
    /// </summary>
    public void ElementTouched(MenuExtendableElement active)
    {
        StopCoroutine("UpdatePanel");
        hideRatio = ratio;
        ratio = 0;
        StartCoroutine("UpdatePanel", active);
    }

    public float ratio;
    public float hideRatio = 1;

    private IEnumerator UpdatePanel(MenuExtendableElement active)
    {
        // The element that was open before this tap is the one to close.
        int toHideIndex = EnlargedElementIndex; 
        for (int i = 0; i < Elements.Length; i++)
        {
            if (Elements[i] == active.transform)
            {
                EnlargedElementIndex = i;
                if (FocusPanelOnElement)
                    _contentManager.moveToPosition(Elements[i].localPosition.z);
                break;
            }
        }
        int toShowIndex = EnlargedElementIndex;
        // Tapping the open element again leaves nothing expanded. Its show block is skipped below,
        // and only the closing runs.
        if (toHideIndex == EnlargedElementIndex)
            EnlargedElementIndex = -1;
        Transform toHideObjectElements = null; 
        Transform toShowObjectElements = Elements[toShowIndex].FindChild("Extendable");
        float hideElementOriginZ = 0;
        float hideElementStartSize = 0;
        float showElementOriginZ = toShowObjectElements.localPosition.z;
        float showElementStartSize = Elements[toShowIndex].GetComponent<MenuExtendableElement>().ElementSize.z;

        MeshRenderer[] renderersToShow = toShowObjectElements.GetComponentsInChildren<MeshRenderer>();
        MeshRenderer[] renderersToHide = null; 

        if (toHideIndex > -1)
        {
            toHideObjectElements = Elements[toHideIndex].FindChild("Extendable");
            hideElementStartSize = Elements[toHideIndex].GetComponent<MenuExtendableElement>().ElementSize.z;
            hideElementOriginZ = toHideObjectElements.localPosition.z;
            renderersToHide = toHideObjectElements.GetComponentsInChildren<MeshRenderer>();
        }
        // Both ratios ease by ElementAnimationSpeed * deltaTime each frame and snap near their
        // ends. With speed 5 and deltaTime 0.02, ratio goes 0, 0.1, 0.19 and so on until it passes
        // 0.99 and becomes 1.
        while (ratio < 1f || hideRatio > 0)
        {
            ratio = Mathf.Lerp(ratio, 1, ElementAnimationSpeed * Time.deltaTime);
            hideRatio = Mathf.Lerp(hideRatio, 0, ElementAnimationSpeed * Time.deltaTime);
            if (ratio > 0.99f)
            {
                ratio = 1;
            }
            if (hideRatio < 0.01f)
            {
                hideRatio = 0;
            }
            if (toHideIndex > -1)
            {
                _morhps[toHideIndex].SetAttributeProgress(hideRatio, 0);
                float objectsHideRatio = 0;
                // The extendable contents collapse and turn transparent at once when hideRatio
                // falls to 0.25, before the morph finishes closing.
                if (hideRatio > 0.25f)
                {
                    objectsHideRatio = hideRatio;
                }
                toHideObjectElements.localScale = new Vector3(toHideObjectElements.localScale.x, toHideObjectElements.localScale.y, objectsHideRatio);
                // The contents move by the amount the element's size has shrunk, keeping them in
                // step with the morphing mesh.
                toHideObjectElements.localPosition = new Vector3(toHideObjectElements.localPosition.x, toHideObjectElements.localPosition.y,
                    hideElementOriginZ + (hideElementStartSize - Elements[toHideIndex].GetComponent<MenuExtendableElement>().ElementSize.z));

                foreach (var meshRenderer in renderersToHide)
                {
                    Color newColor = meshRenderer.material.color;
                    newColor.a = objectsHideRatio;
                    meshRenderer.material.color = newColor; 
                }

            }

            if (toHideIndex != toShowIndex)
            {
                _morhps[toShowIndex].SetAttributeProgress(ratio, 0);
                toShowObjectElements.localScale = new Vector3(toShowObjectElements.localScale.x, toShowObjectElements.localScale.y, ratio);
                toShowObjectElements.localPosition = new Vector3(toShowObjectElements.localPosition.x, toShowObjectElements.localPosition.y,
                    showElementOriginZ + (showElementStartSize - Elements[toShowIndex].GetComponent<MenuExtendableElement>().ElementSize.z));

                foreach (var meshRenderer in renderersToShow)
                {
                    Color newColor = meshRenderer.material.color;
                    newColor.a = ratio;
                    meshRenderer.material.color = newColor;
                }
            }

            // Elements are restacked from their current sizes on every frame, so the neighbours
            // slide along while one element grows or shrinks.
            float currentElementPosition = ElementStartPosition;
            foreach (Transform element in Elements)
            {
                Vector3 newPosition = element.localPosition;
                newPosition.z = Mathf.Lerp(newPosition.z, currentElementPosition, ElementAnimationSpeed * Time.deltaTime);
                element.localPosition = newPosition;
                currentElementPosition -= element.GetComponent<MenuExtendableElement>().ElementSize.z + ElementSize;
            }

            yield return 0;
        }
    }
}
