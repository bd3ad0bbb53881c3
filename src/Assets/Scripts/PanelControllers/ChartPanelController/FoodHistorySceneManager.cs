/*
 * Builds a food history list grouped under date headers and keeps it in step with FoodLogManager.
 * Start subscribes to scene load and unload events and to FoodLogDidLoaded, then builds the list
 * once. Each FoodLogDidLoaded event rebuilds it from FoodLogManager.I.lastLoadedFoodlog. Any scene
 * load deactivates the objects in disableObjectsWhenInActive, and any unload reactivates them.
 * OnDestroy removes the same three handlers that Start added.
 */
using AlreDex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FoodHistorySceneManager : BaseSceneManager
{
    public GameObject titleBarPrefab;
    public GameObject foodLogPrefab;
    public Transform foodLogContainer;
    public List<GameObject> disableObjectsWhenInActive;
   
    /// <summary>
    /// Holds every header and row this manager created, so that a rebuild can destroy exactly those
    /// objects.
    /// </summary>
    private List<GameObject> createdFoodLogGameObject = new List<GameObject>();

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        SceneManager.sceneLoaded += this.SceneManager_sceneLoaded;
        SceneManager.sceneUnloaded += this.SceneManager_sceneUnloaded;
        FoodLogManager.I.FoodLogDidLoaded += this.FoodLogManager_I_FoodLogDidLoaded;
        this.createFoodLog();
    }

    

    /// <summary>
    /// Runs for any scene that unloads, not only this one.
    /// </summary>
    private void SceneManager_sceneUnloaded(Scene arg0)
    {
        foreach (var item in disableObjectsWhenInActive)
        {
            item.SetActive(true);
        }
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        foreach (var item in disableObjectsWhenInActive)
        {
            item.SetActive(false);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        FoodLogManager.I.FoodLogDidLoaded -= this.FoodLogManager_I_FoodLogDidLoaded;
        SceneManager.sceneLoaded -= this.SceneManager_sceneLoaded;
        SceneManager.sceneUnloaded -= this.SceneManager_sceneUnloaded;

    }

    /// <summary>
    /// The load result arguments are ignored; the list is always rebuilt from the manager's
    /// lastLoadedFoodlog.
    /// </summary>
    private void FoodLogManager_I_FoodLogDidLoaded(bool arg1, string arg2, List<FoodLog> arg3)
    {
        this.createFoodLog();
    }

    /// <summary>
    /// Destroys the previous rows, then walks the loaded logs in their given order and adds a
    /// header row whenever the date title changes.
    /// </summary>
    private void createFoodLog()
    {
        string lastDateTitle = null;
        foreach (var item in createdFoodLogGameObject)
        {
            DestroyImmediate(item);
        }
        createdFoodLogGameObject.Clear();
        foreach (var foodlog in FoodLogManager.I.lastLoadedFoodlog)
        {
            DateTime fldate = foodlog.createDate;
            // Default title is day and month, for example 5 March gives "05-03".
            string title = foodlog.createDate.ToString("dd-MM");
            DateTime today = DateTime.Today;
            DateTime yesterday = DateTime.Today.AddDays(-1);
            // Comparing DayOfYear together with Year keeps a date in a different year from
            // matching. On 1 January, yesterday is 31 December of the previous year and is still
            // matched through yesterday.Year.
            if (fldate.DayOfYear == today.DayOfYear && fldate.Year == today.Year)
            {
                title = LocalizationManager.I.getVal("today");
            }
            if (fldate.DayOfYear == yesterday.DayOfYear && fldate.Year == yesterday.Year)
            {
                title = LocalizationManager.I.getVal("yesterday");
            }
            // A header is added only when the title differs from the previous log's title. Logs
            // dated 05-03, 05-03, 04-03 therefore produce two headers, while the same date
            // reappearing after another date gets a second header.
            if (!title.Equals(lastDateTitle))
            {
                lastDateTitle = title;
                GameObject daytitle = Instantiate(titleBarPrefab);
                daytitle.transform.parent = foodLogContainer;
                daytitle.transform.localScale = Vector3.one;
                daytitle.GetComponentInChildren<Text>().text = lastDateTitle;
                createdFoodLogGameObject.Add(daytitle);
            }
            GameObject foodlogView = Instantiate(foodLogPrefab);
            foodlogView.transform.parent = foodLogContainer;
            foodlogView.transform.localScale = Vector3.one;
            // Hands the log to the row's own controller, which fills in the row's contents.
            foodlogView.GetComponent<FoodLogHistoryUIController>().foodLog = foodlog;
            createdFoodLogGameObject.Add(foodlogView);
        }
    }
    #region BaseSceneManager

    public override void backClicked()
    {
        Debug.Log("backClicked: " + this.activePanelIndex);
        // At panel index 0 or 1 the history scene is unloaded asynchronously. The base back
        // handling still runs afterwards in every case.
        if (this.activePanelIndex <= 1)
        {
            SceneManager.UnloadSceneAsync("FoodHistoryScene");
        }

        base.backClicked();
    }
    #endregion
}
