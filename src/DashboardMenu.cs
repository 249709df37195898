/*
 * Tab menu where each DashboardButton's sibling index matches the child of dashboardContent it
 * shows. Selecting a button hides the current content, shows the new one, and makes the selected
 * button non-interactable. Start selects the first button found.
 */
using UnityEngine.UI;
using UnityEngine;

public class DashboardButton : MonoBehaviour
{
    public GameObject isSelectedObject;

    Button button;

    DashboardMenu menu;

    bool _isSelected;

    private void Awake()
    {
        button = GetComponent<Button>();
    }
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            // A selected button cannot be clicked again until another one is selected.
            button.interactable = !_isSelected;
            isSelectedObject.SetActive(_isSelected);
        }
    }

    public void Callback()
    {
        if (menu == null)
        {
            menu = GetComponentInParent<DashboardMenu>();
        }
        menu.Selected(this);
    }
}

public class DashboardMenu : MonoBehaviour
{
    DashboardButton current;

    public Transform dashboardContent;
    void Start()
    {
        current = GetComponentInChildren<DashboardButton>();
        current.IsSelected = true;
    }

    public void Selected(DashboardButton b)
    {
        current.IsSelected = false;
        // Relies on buttons and content children being in the same order.
        dashboardContent.GetChild(current.transform.GetSiblingIndex()).gameObject.SetActive(false);
        current = b;
        current.IsSelected = true;
        dashboardContent.GetChild(current.transform.GetSiblingIndex()).gameObject.SetActive(true);

    }

}
