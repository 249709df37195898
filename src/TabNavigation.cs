/*
 * On each Tab press, moves UI focus from the current selection to a neighbour, trying down, right,
 * up, then left. When findFirstSelectable is set and nothing is selected, it starts from the first
 * registered Selectable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabNavigation : MonoBehaviour
{
	public bool findFirstSelectable;


	void Update()
	{
		//Check if the tab key was pressed this frame
		if(Input.GetKeyDown(KeyCode.Tab) && EventSystem.current != null)
		{
			//If nothing is currently selected
			GameObject next = EventSystem.current.currentSelectedGameObject;
			// Without findFirstSelectable, pressing Tab with nothing selected does nothing.
			if (next == null && findFirstSelectable)
			{
				//Then choose the first one
				Selectable firstSelectable = Selectable.allSelectables.Count > 0 ? Selectable.allSelectables[0] : null;
				if (firstSelectable != null)
				{
					next = firstSelectable.gameObject;
				}
			}

			if(next != null)
			{
				Selectable nextSelectable = next.GetComponent("Selectable") as Selectable;

				if(nextSelectable != null)
				{
					Selectable newSelectable = nextSelectable.FindSelectableOnDown();

					if(newSelectable == null)
					{
						newSelectable = nextSelectable.FindSelectableOnRight();
					}
					if(newSelectable == null)
					{
						newSelectable = nextSelectable.FindSelectableOnUp();
					}
					if(newSelectable == null)
					{
						newSelectable = nextSelectable.FindSelectableOnLeft();
					}
					// If no neighbour exists in any direction, focus stays where it is.
					if(newSelectable != null)
					{
						newSelectable.Select();
					}
				}
			}
		}
	}
}
