/*
 * Snapshots the current user's goals, measurements, step tracker, completed lesson count, name,
 * coach and app language into string fields. init reads them in order from User.I and the
 * SavesController and LocalizationManager singletons. If any read throws, the exception is logged
 * and the remaining assignments are skipped, leaving those fields null. getIntercomLangaugeNames
 * maps the three handled languages to region tags such as zh-TW and passes any other language
 * through by name.
 */
using Intercom;
using AlreDex.Utils;
using System;
using UnityEngine;
using AlreDex;

public class IntercomData
{
    public string user_motivation;
    public string goal_for_points;
    public string phone_tracker_integration;
    public string booked_consultation;
    public string birthday;
    public string height;
    public string starting_weight;
    public string target_weight;
    public string current_weight;
    public string gender;
    public string h_score;
    public string total_steps;
    public string average_steps_per_day;
    public string total_health_coach_messages;
    public string total_photos_taken;
    public string total_times_weight_logged;
    public string enrolled_in_16_week_plan;
    public string lessons_completed;
    public string total_times_opened_offers;
    public string name;
    public string health_coach;
    public string device_language;

    public void init()
    {
        try
        {
            // Target weight, starting weight and points goal all come from goalData, so a missing
            // goal object leaves all three null.
            if (User.I.goalData != null)
            {
                target_weight = User.I.goalData.goalWeight.ToString();
                starting_weight = User.I.goalData.weight.ToString();
                goal_for_points = User.I.goalData.goalHealthPoints.ToString();
            }

            if (User.I.extraData != null)
            {
                user_motivation = User.I.extraData.motivation.ToString();
            }

            // birthday stays null when no date is set; otherwise it takes the value's default text
            // form.
            if (User.I.birthday != null && User.I.birthday.HasValue)
            {
                birthday = User.I.birthday.ToString();
            }

            phone_tracker_integration = User.I.SelectedStepTracker.ToString();

            height = User.I.height.ToString();

            current_weight = User.I.weight.ToString();

            gender = User.I.gender.ToString();

            lessons_completed = Singleton<SavesController>.I.LessonCompletedCount().ToString();

            // The name is set only when both parts are non-empty; for example, first name "Ann"
            // with an empty last name leaves name null.
            if (!string.IsNullOrEmpty(User.I.firstname) && !string.IsNullOrEmpty(User.I.lastname))
            {
                name = User.I.firstname + " " + User.I.lastname;
            }

            if (!string.IsNullOrEmpty(User.I.selectedCoach))
            {
                health_coach = User.I.selectedCoach;
            }

            device_language = getIntercomLangaugeNames();
        }
        catch (Exception ex)
        {
            AlreDex.Logger.Log(ex);
        }
    }

    private string getIntercomLangaugeNames()
    {
        switch (Singleton<LocalizationManager>.I.currentLanguage)
        {
            case AppLanguage.TraditionalChinese:
                return "zh-TW";
            case AppLanguage.SimplifiedChinese:
                return "zh-CN";
            case AppLanguage.English:
                return "en-US";
            default:
                // Any other language sends the enum member's name unchanged.
                return Singleton<LocalizationManager>.I.currentLanguage.ToString();
        }
    }
}
