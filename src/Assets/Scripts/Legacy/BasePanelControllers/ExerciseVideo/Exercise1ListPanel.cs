/*
 * Builds the scrolling exercise list. For each group in exerciseGroups it adds a title row and
 * then one row per exercise, and clicking a row asks the ExerciseVideoSceneManager to show that
 * exercise's details. Three context-menu commands edit the inspector data in place: one sorts
 * groups and exercises by orderIndex, and the others fill in description keys and stream links
 * derived from each exercise's name key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Exercise1ListPanel : ExerciseBasePanel
{
    public GameObject exerciseListItemPrefab;
    public GameObject exerciseListTitlePrefab;
    public Transform listParent;
    public List<ExerciseGroup> exerciseGroups;

    ExerciseVideoSceneManager _manager;
    ScrollRect scrollRect;

    List<ExerciseListTitle> listTitles;
    List<ExerciseListItem> listItems;

    #region For Editor Action

    [ContextMenu("Reorder Exercise Group")]
    public void ReorderExerciseGroup()
    {
        exerciseGroups.Sort((x,y) => x.orderIndex.CompareTo(y.orderIndex));
        foreach(var eg in exerciseGroups)
        {
            var tmpExerciseData = new ExerciseDatum[eg.exerciseData.Length];
            Debug.Log("GROUP NAME: " + eg.key);
            foreach (var ed in eg.exerciseData)
            {
                // orderIndex is 1-based: an exercise with orderIndex 1 goes to slot 0. A value
                // outside 1 to the group's length throws, and a repeated value overwrites an
                // earlier entry and leaves a null slot.
                tmpExerciseData[ed.orderIndex-1] = ed;
            }
            
            eg.exerciseData = tmpExerciseData;
        }
    }

    [ContextMenu("Fill Description Field")]
    public void FillDescField()
    {
        foreach (var eg in exerciseGroups)
        {
            foreach (var ed in eg.exerciseData)
            {
                ed.descKey = ed.exerciseNameKey + "_DESC";
            }
        }
    }

    [ContextMenu("Fill Video Field")]
    public void FillVideoField()
    {
        foreach (var eg in exerciseGroups)
        {
            foreach (var ed in eg.exerciseData)
            {
                // Each language link is built from the lower-cased name key with its own language
                // suffix.
                ed.enStreamLink = "https://assets.example/video/" + ed.exerciseNameKey.ToLower() + "_en_540p.mp4";
                ed.tcStreamLink = "https://assets.example/video/" + ed.exerciseNameKey.ToLower() + "_tc_540p.mp4";
                ed.scStreamLink = "https://assets.example/video/" + ed.exerciseNameKey.ToLower() + "_sc_540p.mp4";
            }
        }
    }
    #endregion

    public override void init(BaseSceneManager manager)
    {
        // The manager is stored before the list is built, because every row's click handler calls
        // it.
        _manager = manager as ExerciseVideoSceneManager;
        base.init(manager);
        initList();
    }

    public void sortList(string searchVal){
        
    }

    void initList()
    {
        listTitles = new List<ExerciseListTitle>();
        listItems = new List<ExerciseListItem>();
        // Numbering continues across groups rather than restarting, so two groups of 3 exercises
        // give rows 1 to 6.
        int focusIndex = 1;
        foreach (var eg in exerciseGroups){
            addOneTitleItem(eg);
            foreach(var ed in eg.exerciseData){
                addOneListItem(ed, focusIndex);
                focusIndex++;
            }
        }
    }

    void addOneTitleItem(ExerciseGroup eg){
        var go = GameObject.Instantiate(exerciseListTitlePrefab, listParent);
        var item = go.GetComponent<ExerciseListTitle>();
        item.init(eg.bgColor, eg.key);
        listTitles.Add(item);
    }

    void addOneListItem(ExerciseDatum ed, int index){
        var go = GameObject.Instantiate(exerciseListItemPrefab, listParent);
        var item = go.GetComponent<ExerciseListItem>();
        
        // The lambda captures this iteration's ed, so each row opens its own exercise.
        item.init(ed.listPreviewImage, ed.exerciseNameKey, ed.difficultyLevelKey, index, () => {
            _manager.showExerciseDetails(ed);
        });
        listItems.Add(item);

    }
}
