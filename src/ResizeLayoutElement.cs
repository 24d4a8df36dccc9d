using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tweens a LayoutElement's preferred height between collapsed and expanded. It scrolls the parent
/// when an expansion would run past the bottom.
/// </summary>
[RequireComponent(typeof(LayoutElement))]
public class ResizeLayoutElement : MonoBehaviour
{

    public float collapsedHeight = 100f;
    public float expandedHeight = 200f;
    public float animationDuration = 0.5f;
    public Ease animationEase = Ease.InOutSine;

    private LayoutElement layoutElement;
    private float currentSize;
    private bool animating;
    private bool expanded;

    private RectTransform myRect;
    private RectTransform parentRect;
    private float startingScrollPos;
    private float bottomWorldPos;
    private float myWorldHeight;
    private bool scrollUp;


    [ContextMenu("Resize!")]
    void TestResize()
    {
        if (!expanded)
        {
            Toggle(true, false, true);
        }
        else
        {
            Toggle(true, true, false);
        }
    }

    /// <summary>
    /// With no force flag the state flips. collapse forces the collapsed height, and expand wins
    /// when both flags are set.
    /// </summary>
    public void Toggle(bool animate = true, bool collapse = false, bool expand = false)
    {
        // If animating then cancel
        if (animating)
        {
            DOTween.Kill(this.gameObject);

            // Settles expanded from the height reached so far before the next target is chosen.
            AnimationComplete();
        }

        // Toggle height state
        float startHeight = currentSize;
        float targetHeight = expanded ? collapsedHeight : expandedHeight;

        if (collapse) // Force collapse
        {
            targetHeight = collapsedHeight;
        }

        if (expand) // Force expand
        {
            targetHeight = expandedHeight;
        }

        // Store starting point before resizing
        this.scrollUp = false;
        // The parent, bottom edge and height are measured on the first expand only, and later
        // layout changes are not re-measured.
        if (expand)
        {
            if (parentRect == null)
            {
                // Caching the parent
                parentRect = this.transform.parent.GetComponent<RectTransform>();

                // Caching the bottom
                RectTransform canvasRect = parentRect.transform.parent.GetComponent<RectTransform>();
                Vector3[] v = new Vector3[4];
                canvasRect.GetWorldCorners(v);
                // Corner 0 from GetWorldCorners is bottom-left, so this is the world y of the
                // grandparent's bottom edge.
                bottomWorldPos = v[0].y;                

                // Caching my height
                this.myRect = this.gameObject.GetComponent<RectTransform>();
                myRect.GetLocalCorners(v);
                myWorldHeight = Mathf.Abs(v[1].y - v[0].y); // local is just cheaper
            }
            
            // The bottom of element + height to expand will it go offscreen
            this.scrollUp = this.gameObject.transform.position.y < bottomWorldPos + myWorldHeight * 1.5f;

            if (parentRect != null)
            {
                startingScrollPos = parentRect.anchoredPosition.y;
            }  
        }

        // are we going to animate?
        if (animate)
        {

            DOTween.To((val) => { this.AnimationUpdate(val); }, startHeight, targetHeight, animationDuration)
                .SetEase(animationEase)
                .SetTarget(this.gameObject)
                .OnComplete(AnimationComplete);

            this.animating = true;
        }
        else // not animated
        {
            // Set default size
            layoutElement.preferredHeight = targetHeight;
            // The unanimated path flips the state here. The animated path sets it in
            // AnimationComplete from the final height.
            expanded = !expanded;

            if (collapse) // Force condition
            {
                expanded = false;                
            }

            if (expand) // Force condition
            {
                expanded = true;
            }
        }
    }

    void Awake()
    {
        layoutElement = gameObject.GetComponent<LayoutElement>();
        currentSize = layoutElement.preferredHeight;
    }


    void AnimationUpdate(float value)
    {
        layoutElement.preferredHeight = value;
        currentSize = layoutElement.preferredHeight;

        // Should it scroll up
        if (expanded == false && parentRect != null && scrollUp)
        {
            // The expression reduces to startingScrollPos + (value - collapsedHeight); e.g. a start of 40,
            // a collapsed height of 100 and a height of 150 give 90. The parent's x is reset to 0.
            parentRect.anchoredPosition = new Vector2(0,
                startingScrollPos + (expandedHeight - collapsedHeight) * ((value - collapsedHeight) / (expandedHeight - collapsedHeight)));
        }
    }

    private void AnimationComplete()
    {
        this.scrollUp = false;
        
        this.animating = false;
        // Counts as expanded only when the height landed on expandedHeight, so a tween cut short
        // counts as collapsed.
        this.expanded = Mathf.Approximately(currentSize, expandedHeight);
    }
}
