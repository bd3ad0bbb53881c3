/*
 * Keeps a "none" option exclusive with the other options. Clicking none deselects every other
 * item, and clicking any other item deselects none. Each forced deselection is passed to
 * fieldController.Item_onUserSelected. Handlers are attached in Start, so noneItem and
 * nonNoneItems must be assigned by then.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegisterHealthConditionSelectorController : MonoBehaviour
{
    public RegisterOptionsFieldController fieldController;
    public RegisterOptionsItemController noneItem;
    public List<RegisterOptionsItemController> nonNoneItems;

    // Use this for initialization
    void Start ()
    {
        // This runs after the click has flipped noneItem, so the others are cleared even when the
        // click turned none off.
        noneItem.onUserSelected += ( RegisterOptionsItemController selectedItem ) =>{
            foreach( RegisterOptionsItemController item in nonNoneItems ) {
                item.isSelected = false;
                Debug.Log("noneItem.onUserSelected item: " + item.name);
                Debug.Log("RegisterHealthConditionSelectorController Item_onUserSelected");
                // Item_onUserSelected is called for every item, including ones that were already
                // unselected.
                fieldController.Item_onUserSelected(item);
            }

        };

        foreach( RegisterOptionsItemController item in nonNoneItems ) {
            // Any click on another item, whether it selects or deselects, clears none.
            item.onUserSelected += ( RegisterOptionsItemController selectedItem ) =>{
                noneItem.isSelected = false;
                Debug.Log("item.onUserSelected item: " + item.name);
                Debug.Log("RegisterHealthConditionSelectorController Item_onUserSelected");
                fieldController.Item_onUserSelected(noneItem);
            };
        }

    }

}
