/*
 * Turns a 2D collider into an invisible click area: Unity's mouse-down and mouse-up callbacks are
 * forwarded as OnPress and OnRelease events while the collider is enabled.
 */
using UnityEngine;

public class InvisibleButton : SPBehavior
{
    public delegate void OnButtonPress();
    public delegate void OnButtonRelease();

    public event OnButtonPress OnPress;
    public event OnButtonRelease OnRelease;

    Collider2D collider;

    void Awake()
    {
        collider = GetComponent<Collider2D>();
    }

    void Start()
    {
        // Start runs after Awake, so an EnableButton call made before Start is undone here.
        DisableButton();
    }

    public void EnableButton()
    {
        collider.enabled = true;
    }

    public void DisableButton()
    {
        collider.enabled = false;
    }

    public void PressButton()
    {

    }
    public void ReleaseButton()
    {

    }

    void OnMouseDown()
    {
        if(OnPress != null)
        {
            OnPress();
        }
    }

    void OnMouseUp()
    {
        if (OnRelease != null)
        {
            OnRelease();
        }
    }
}
