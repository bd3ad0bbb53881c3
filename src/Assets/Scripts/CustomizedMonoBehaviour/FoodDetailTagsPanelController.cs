/*
 * Shows a food log's tags as copies of a tag prefab, each labelled with localized text and placed
 * in one of two scroll lists. Setting foodLog does all the work: it stores the log, then for each
 * tag parses its id as an integer, sends ids below 1000 to the upper list and larger ones to the
 * bottom list.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class FoodDetailTagsPanelController : MonoBehaviour
{
    FoodLog _foodLog;
    public GameObject tagPrefab;
    public ScrollRect upperScrollRect;
    public ScrollRect bottomScrollRect;

	public FoodLog foodLog
	{
		get{ return _foodLog; }
        set
        {
            _foodLog = value;
            foreach (var tag in value.tags)
            {
                Debug.Log("showing tag id:  " + tag.id);
                // int.Parse throws on an id that is not a plain integer, which stops the loop at
                // that tag.
                int tagIDNumber = int.Parse(tag.id);
                GameObject tagView = Instantiate(tagPrefab);
                Image imageNode = tagView.GetComponent<Image>();
                Text textNode = tagView.GetComponentInChildren<Text>();
                textNode.text = LocalizationManager.I.getVal(tag.textKey);
                if (tagIDNumber < 1000)
                {
                    tagView.transform.parent = upperScrollRect.content;
                }
                else 
                {
                    tagView.transform.parent = bottomScrollRect.content;
                }
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one after reparenting under the scroll content.
                tagView.transform.localScale = Vector3.one;
            }
        }
	}
}
