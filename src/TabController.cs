/*
 * Switches between tab panels, giving the matching button the selected sprite and showing only the
 * chosen panel; the first tab is selected at start when any exist.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class TabController : MonoBehaviour {

    public List<GameObject> tabs;
    public List<Image> tabButtons;

    private Sprite normalButtonSprite;
    private Sprite selectedButtonSprite;

	// Use this for initialization
	public void Start () {
        normalButtonSprite = Resources.Load<Sprite>("Images/UI/tabbutton_normal");
        selectedButtonSprite = Resources.Load<Sprite>("Images/UI/tabbutton_selected");

        if(tabs.Count > 0)
        {
            select(0);
        }
	}

    /// <summary>
    /// tabs and tabButtons are paired by index, so i must be valid in both lists.
    /// </summary>
    public void select(int i)
    {
        tabButtons.ForEach(image => image.sprite = normalButtonSprite);
        tabButtons[i].sprite = selectedButtonSprite;
        tabs.ForEach(t => t.SetActive(false));
        tabs[i].SetActive(true);
    }
}
