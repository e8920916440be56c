/*
 * Keeps a selected object that is cleared whenever GameManager raises OnBackToLevelSelect.
 * SelectObject only broadcasts a chosen object through a static event; storing it is up to whoever
 * sets SelectedObject.
 */
using UnityEngine;

public class SelectionManager : SPBehavior {
    private GameObject selectedObject;
    public delegate void SetSelectedObjectDelegate(GameObject obj);
    public static event SetSelectedObjectDelegate OnSetSelectedObject;

    #region event handlers

    private void OnEnable()
    {
        GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
    }
    private void OnDisable()
    {
        GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
    }

    void OnBackToLevelSelect()
    {
        selectedObject = null;
    }

    #endregion

    #region properties

    public GameObject SelectedObject
    {
        get { return selectedObject; }
        set { selectedObject = value; }
    }
    #endregion

    /// <summary>
    /// Only raises OnSetSelectedObject. It does not change SelectedObject itself.
    /// </summary>
    public void SelectObject(GameObject obj)
    {
        // The null check skips raising the event when it has no subscribers.
        if (OnSetSelectedObject != null)
            OnSetSelectedObject(obj);
    }
}
