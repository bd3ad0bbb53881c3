// The player's scene table, booking: ConsultationScene (the loading panel, then the panels of a new
// booking, of a reserved one, or of a past one) and the booking calendar it shares with onboarding.
// Both a new booking and a change book from the calendar (CalendarPanelController.didClickNextButton);
// BookingDetailsPanelController and ConfirmBookingPanelController are reached by no code, so they are left out.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>
        /// Builds ConsultationScene and its booking calendar in code, object by object and listener
        /// by listener, where the Unity player would load the scene from its saved asset with its
        /// Inspector wiring.
        /// </summary>
        [Scene]
        void ConsultationScene()
        {
            var canvas = Canvas();
            var manager = Add<ConsultationSceneManager>("ConsultationSceneManager", canvas);
            manager.title = Label(manager.transform, "consultation");
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.menuBtn = Button<CustomButton>("menuButton", manager.transform, "menu", manager.didClickMenuButton);

            var launch = Add<ConsultationLaunchPanelController>("LaunchPanel", manager.transform);
            launch.statusText = Label(launch.transform, "loading");

            var phone = Add<PhoneConsultationPanelController>("PhoneConsultationPanel", manager.transform);
            phone.chatBoxText = Add<Text>("chatBoxText", phone.transform);
            Button<CustomButton>("bookButton", phone.transform, "bookConsultation", phone.didClickBookConsultationButton);

            var calendar = BookingCalendarPanel(manager.transform);

            var success = Add<ConsultationSuccessPanelController>("ConsultationSuccessPanel", manager.transform);
            success.textAndBackbtnGroup = Add<CanvasGroup>("textAndBackbtnGroup", success.transform);
            success.successText = Add<Text>("successText", success.textAndBackbtnGroup.transform);
            Button<CustomButton>("backToHomeButton", success.textAndBackbtnGroup.transform, "backToHome", success.didClickBackToHomeButton);

            var manage = Add<ManageBookingPanelController>("ManageBookingPanel", manager.transform);
            manage.detailGroup = Add<CanvasGroup>("detailGroup", manage.transform);
            manage.bookingDateText = Add<Text>("bookingDateText", manage.detailGroup.transform);
            manage.timeText = Add<Text>("timeText", manage.detailGroup.transform);
            manage.languageText = Add<Text>("languageText", manage.detailGroup.transform);
            manage.phoneText = Add<Text>("phoneText", manage.detailGroup.transform);
            manage.changeBookingbtn = Button<CustomButton>("changeBookingButton", manage.transform, "change", manage.didClickChangeButton);
            launch.manageBookingPanel = manage;

            var completed = Add<CompletedPanelController>("CompletedPanel", manager.transform);
            completed.textGroup = Add<CanvasGroup>("textGroup", completed.transform);
            completed.contactText = Add<Text>("contactText", completed.textGroup.transform);
            Button<CustomButton>("emailButton", completed.textGroup.transform, "sendEmail", completed.didClickEmail);

            manager.panelControllers = new List<BasePanelController> { launch };
            manager.openBookingPanels = new List<BasePanelController> { phone, calendar, success };
            manager.bookedBookingPanels = new List<BasePanelController> { manage, calendar, success };
            manager.completedBookingPanels = new List<BasePanelController> { completed };
        }

        /// <summary>The booking form of ConsultationScene: the calendar, the time slots of the chosen day, the language, Next.</summary>
        static CalendarPanelController BookingCalendarPanel(Transform parent)
        {
            var panel = Add<CalendarPanelController>("CalendarPanel", parent);
            panel.kCalendar = Calendar(panel.transform);
            panel.timeSlotCanvas = Add<CanvasGroup>("TimeInput", panel.transform);
            panel.bookingTimeSlotList = TimeSlotList(panel.timeSlotCanvas.transform);
            panel.languageCanvas = Add<CanvasGroup>("Language", panel.transform);
            panel.languageField = LanguageField(panel.languageCanvas.transform);
            panel.nextButton = Button<CustomButton>("nextButton", panel.transform, "next", panel.didClickNextButton);
            return panel;
        }

        /// <summary>KCalendar: month and arrows, and DateContent whose first child is the week the calendar copies
        /// (seven day cells, each one's button wired to the calendar's didSelectDate with that cell).</summary>
        static KCalendar Calendar(Transform parent)
        {
            var calendar = Add<KCalendar>("KCalendar", parent);
            calendar.MonthYearText = Add<Text>("MonthYearText", calendar.transform);
            calendar.leftArrow = Add<CustomButton>("leftArrow", calendar.transform);
            calendar.leftArrow.onClick.AddListener(calendar.didChangeToLastMonth);
            calendar.rightArrow = Add<CustomButton>("rightArrow", calendar.transform);
            calendar.rightArrow.onClick.AddListener(calendar.didChangeToNextMonth);
            calendar.DateContent = SceneBuilder.Create("DateContent", calendar.transform);
            var week = Add<KCalendarWeek>("WeekTemplate", calendar.DateContent.transform);
            week.dates = new List<KCalendarDate>();
            foreach (var day in new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" })
            {
                var date = Add<KCalendarDate>(day, week.transform);
                date.dateText = Add<Text>("dateText", date.transform);
                date.upperLine = Add<Image>("upperLine", date.transform);
                date.selectedCircle = Add<UICircle>("selectedCircle", date.transform);
                date.button = Add<CustomButton>("button", date.transform);
                date.button.onClick.AddListener(() => calendar.didSelectDate(date));
                week.dates.Add(date);
            }
            week.gameObject.SetActive(false);
            calendar.WeekObject = week;
            return calendar;
        }

        static BookingTimeSlotList TimeSlotList(Transform parent)
        {
            var list = Add<BookingTimeSlotList>("timeSlotList", parent);
            list.dropDown = list.GetComponent<Dropdown>();
            list.dropDown.captionText = Add<Text>("caption", list.transform);
            return list;
        }

        /// <summary>The consultation language: one option each, its value as the booking keeps it.</summary>
        static RegisterOptionsFieldController LanguageField(Transform parent)
        {
            var field = Add<RegisterOptionsFieldController>("languageField", parent);
            field.fieldName = "language";
            field.displayLabel = Add<Text>("displayLabel", field.transform);
            field.selectionPopup = Add<RegisterSelectorUIController>("options", field.transform);
            foreach (var (value, key) in new[] { ("en", "langEnglish"), ("zh_HK", "langCantonese"), ("zh_CN", "langMandarin") })
            {
                var item = Add<RegisterOptionsItemController>(key, field.selectionPopup.transform);
                item.value = value;
                item.displayKey = key;
                item.image = item.GetComponent<Image>();
                item.text = Label(item.transform, key);
            }
            return field;
        }
    }
}
