/*
 * Tints a nav bar button's icon and label, skipping whichever is unassigned, and holds its state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomNavBarButton : MonoBehaviour 
{

	public Image iconImg;
	public Text titleText;
	public BottomNavBarState state;

	public void updateUI(Color color)
	{
		if (iconImg != null) 
		{
			iconImg.color = color;
		}

		if (titleText != null) 
		{
			titleText.color = color;
		}
	}
}
