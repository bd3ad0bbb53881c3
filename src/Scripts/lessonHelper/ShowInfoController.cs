/*
 * Shows one of several info objects at a time and reports completion through processAllCorrect
 * once showInfo has been called enough times. Start hides all, then shows defaultObjIndex if it is
 * in range, so a negative index starts with nothing shown.
 */
using UnityEngine;

public class ShowInfoController : BaseInteraction {
    public ShowInfoObject[] allInfoObj;
    public int defaultObjIndex;
	// Use this for initialization
	void Start () {
        hideAllImmediate();
        if (defaultObjIndex >= 0 && defaultObjIndex < allInfoObj.Length){

            showInfoImmediate(defaultObjIndex);
        }
	}

    public void hideAllInfo()
    {
        foreach (ShowInfoObject infoObj in allInfoObj)
        {
            
            infoObj.hideObj();
        }
    }
    public void hideAllImmediate() {
        foreach (ShowInfoObject infoObj in allInfoObj) {

            infoObj.gameObject.SetActive(false);
        }
    }
    public void showInfoImmediate(int index)
    {
        hideAllImmediate();
        allInfoObj[index].gameObject.SetActive(true);
    }
    public void showInfoExclusive(int index)
    {
        try
        {
            hideAllInfo();
        }
        catch
        {

            Debug.LogError("hide all info fail");
        }
        showInfo(index);
    }
    /// <summary>
    /// Counts showInfo calls, repeats of the same index included; with minClicksNeedB4Proceed 3 the
    /// third call triggers processAllCorrect, and so does every later one.
    /// </summary>
    int currentCount;
    public int minClicksNeedB4Proceed = 1;
    public void showInfo(int index)
    {
        try
        {
            currentCount++;
            // An out-of-range index throws, which the catch turns into a logged error.
            allInfoObj[index].showObj();
            if (currentCount >= minClicksNeedB4Proceed) {
                processAllCorrect();
            }
            
        }
        catch
        {
            Debug.LogError("trying to show non exist info");

        }
    }
    public void hideInfo(int index) { 
        
        try
        {
            allInfoObj[index].hideObj();
            
        }
        catch {
            
            Debug.LogError("trying to hide non exist info");
        
        }
    }
}
