/*
 * Makes a sprite arrow act as a press-and-release button. A mouse press on its collider fires the
 * plain press event and the int-carrying press event, then shrinks the arrow. The int events pass
 * ArrowInt, so one handler can tell several arrows apart. The matching release fires both release
 * events and restores the scale, and the isDown flag pairs each press with one release.
 */
using UnityEngine;

public class MenuSelectionArrow : SPBehavior
{
    public delegate void OnPressDelegate();
    public delegate void OnPressReturnIntDelegate(int x);
    public delegate void OnReleaseDelegate();
    public delegate void OnReleaseReturnIntDelegate(int x);

    public event OnPressDelegate OnPress;
    public event OnReleaseDelegate OnRelease;

    public event OnPressReturnIntDelegate OnPressReturnInt;
    public event OnReleaseReturnIntDelegate OnReleaseReturnInt;

    SpriteRenderer spriteRenderer;
    Collider2D collider;

    Vector3 normalSize;
    Vector3 shrinkSize;

    bool isDown;

    int arrowInt;

    public bool IsDown { get { return isDown; } }
    public int ArrowInt { get { return arrowInt; } set { arrowInt = value; } }

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        collider = GetComponent<Collider2D>();
    }

    void Start()
    {
        normalSize = transform.localScale;
        // The shrink target is 85% of the scale seen at Start, e.g. (1,1,1) becomes
        // (0.85,0.85,0.85); calling ShrinkArrow before Start would set a zero scale.
        shrinkSize = normalSize * 0.85f;
    }

    public void ShowArrow()
    {
        spriteRenderer.enabled = true;
        collider.enabled = true;
    }

    public void HideArrow()
    {
        spriteRenderer.enabled = false;
        // Disabling the collider also stops the mouse callbacks below from firing.
        collider.enabled = false;
    }

    public void ShrinkArrow()
    {
        transform.localScale = shrinkSize;
    }

    public void UnShrinkArrow()
    {
        transform.localScale = normalSize;
    }

    void OnMouseDown()
    {
        if(!isDown)
        {
            isDown = true;

            if (OnPress != null)
            {
                OnPress();
            }

            if (OnPressReturnInt != null)
            {
                OnPressReturnInt(arrowInt);
            }

            ShrinkArrow();
        }
    }

    void OnMouseUp()
    {
        // Only a press that set isDown gets a release, so a stray mouse-up fires nothing.
        if(isDown)
        {
            isDown = false;

            if (OnRelease != null)
            {
                OnRelease();
            }

            if(OnReleaseReturnInt != null)
            {
                OnReleaseReturnInt(arrowInt);
            }

            UnShrinkArrow();
        }
    }
}
