/*
 * Manages the insights scene. On Start it subscribes to FoodLogManager and requests food logs. The
 * callback totals today's calories into PlayerPrefs and forwards the list to panels through
 * FoodLogDidLoad. Back on the first panel unloads the scene, and the back and close buttons follow
 * the target panel's type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AlreDex.Utils;
using System;
using System.Collections.Generic;
using AlreDex;
using DG.Tweening;

public class ViewInsightsSceneManager : BaseSceneManager {
	public CustomButton closeButton;

	public event Action<List<FoodLog>> FoodLogDidLoad;

	/// <summary>
	/// Starts at -1 until a star section is chosen; the detail panel compares FoodLog.rate with it.
	/// </summary>
	[HideInInspector]
	public int selectedStarSectionIndex = -1;

	protected override void Start ()
	{
		base.Start ();

		Singleton<FoodLogManager>.I.FoodLogDidLoaded += foodDataCallback;
		Singleton<FoodLogManager>.I.GetFoodLog ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		Singleton<FoodLogManager>.I.FoodLogDidLoaded -= foodDataCallback;
	}

	protected override void onPanelActionDone ()
	{
		base.onPanelActionDone ();
	}

	public override void backClicked() {
		// Panel 0 unloads the whole scene; deeper panels use base navigation.
		if (activePanelIndex == 0) {
			SceneManager.UnloadSceneAsync ("ViewInsightsScene");
		} else {
			base.backClicked ();
		}
	}

	protected override void onPanelWillChange (int fromIndex, int toIndex, Sequence seq)
	{
		base.onPanelWillChange (fromIndex, toIndex, seq);
		if (panelControllers [toIndex] is ViewInsightsDetailPanelController) {
			backButton.gameObject.SetActive (true);
			closeButton.gameObject.SetActive (false);
		} else if (panelControllers [toIndex] is ViewInsightsListPanelController) {
			backButton.gameObject.SetActive (false);
			closeButton.gameObject.SetActive (true);
		}
	}

	void foodDataCallback (bool success, string msg, List<FoodLog> listFoodLog) {
		try {
			if (success) {

                int loggedCalories = 0;
                
                DateTime nowDateTime = DateTime.Today;
                if( listFoodLog!=null ) {

                    FoodLog lastFoodItem;
                    // The walk starts on the first log's day, or on today when the list is empty.
                    if( listFoodLog.Count>0 ) {
                        lastFoodItem = listFoodLog[0];
                        nowDateTime = lastFoodItem.createDate;
                    }
                    
                    float nowDateCalories = 0;
                    // A log on the tracked day with calories adds to that day's sum, and also to
                    // loggedCalories when it is today. Any other log starts a new tracked day from
                    // its own date and calories. For example, logs of today 300, today 200 and
                    // yesterday 400 give loggedCalories 500.
                    foreach (FoodLog item in listFoodLog) {
                        // Each log is guarded, so one failure is logged and the walk continues.
                        try
                        {
                            if (Helper.isSameDay(item.createDate, nowDateTime) && item.hasCalories) {
                                if( Helper.isToday(item.createDate) ) {
                                    loggedCalories += item.calories;
                                }

                                nowDateCalories += item.calories;
                            }
                            else {
                                nowDateTime = item.createDate;

                                nowDateCalories = item.calories;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log("error 1: "+e.Message+", "+e.StackTrace);
                        }
                        
                    }
                    
                    try
                    {
                        // Saved even when the total is 0.
                        PlayerPrefs.SetInt("temploggedTotalCalories",loggedCalories); 
                    }
                    catch (Exception e)
                    {
                        Debug.Log("error 2: "+e.Message+", "+e.StackTrace);
                    }
                    
                    try {
                        if (FoodLogDidLoad != null) {
                            FoodLogDidLoad(listFoodLog);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("error 3: "+e.Message+", "+e.StackTrace);
                    }
                }
                else {
                    // A null list is forwarded as an empty one, so panels still refresh.
                    Debug.Log("list foodlog is null");
                    if( FoodLogDidLoad!=null ) {
                        FoodLogDidLoad( new List<FoodLog>() );
                    }
                }
				
				
			} else {
				Debug.Log("foodDataCallback fail: "+"foodDataCallback");
				// On failure, the service message is shown with a confirm button.
				TaldeDor.NativePlugin.I.showAlertDialog(string.Empty, msg, null, Singleton<LocalizationManager>.I.getVal("confirm"));
			}
		} catch (Exception e) {
			// Any exception escaping the steps above is logged and shown as an alert.
			Debug.LogError ("Error: "+e.Message+",  "+e.StackTrace);
			TaldeDor.NativePlugin.I.showAlertDialog(string.Empty, e.Message, null, Singleton<LocalizationManager>.I.getVal("confirm"));
		}
	}
}
