// The booking jobs: ConsultationScene against the server's Checkfront stand-in (a new booking read back
// on the manage page, the reserved one, its cancelling and re-booking, the calendar's rules, a slot taken meanwhile).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Player;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Booking tests against the one in-process server. The tests run one at a time, and each opens
    /// its own AppSession. All of them share `BackEnd.App.Store`, so each test books under a fresh
    /// account and finds its bookings by email.
    /// </summary>
    public class BookingTests
    {
        /// <summary>A fresh account like the seed one (a coach, a goal, a complete report), so bookings made here are its own.</summary>
        internal static string FreshAccount(string coach = "coach_amy")
        {
            var name = "booker" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // The first entry of `data/accounts.json` in the output folder is the template;
            // `DeepClone` gives a copy that can be edited and seeded without touching the parsed
            // array.
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "accounts.json"))).AsArray()[0].DeepClone().AsObject();
            seed["account"] = name;
            seed["email"] = name;
            seed["serviceAccount"] = null;
            // A new random kit code, so the copy does not repeat the template's.
            seed["kit"] = "KIT" + Guid.NewGuid().ToString("N").Substring(0, 9);
            seed.Remove("foodLogs");
            seed["selectedCoach"] = coach;
            // The coach is written both at the top level and inside `extraData`.
            seed["extraData"]["selectedCoach"] = coach;
            // `Seed` is a non-public instance method of `Store`, reached through reflection. It
            // runs under the store's lock because the hosted server may be serving requests on
            // other threads at the same time.
            lock (BackEnd.App.Store.Lock)
                typeof(Store).GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(BackEnd.App.Store, new object[] { seed });
            return name;
        }

        /// <summary>Signs in and opens a scene as the side menu does (every other scene unloaded, this one added).</summary>
        internal static AppSession OpenFromMenu(string scene, string account = "demo@example.com")
        {
            // This signs in and waits for HomeScene before it swaps scenes. It does not wait for
            // the new scene, so callers wait for a control of that scene themselves.
            var app = new AppSession();
            app.SignIn(account);
            app.WaitForScene("HomeScene");
            app.Run(1);
            // The active scene is unloaded first, then the target scene is added with
            // `LoadSceneMode.Additive`.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            return app;
        }

        static AppSession OpenConsultation(string account) => OpenFromMenu("ConsultationScene", account);

        /// <summary>
        /// `Device.Find` returns null when nothing sits at that path, so this reports whether the
        /// control exists now.
        /// </summary>
        static bool Shown(string path) => Device.Find(path) != null;

        /// <summary>The day cell of that date, as KCalendar names it.</summary>
        static string Day(DateTime d) => d.ToString("yy-MM-dd") + d.DayOfWeek;

        static DateTime FirstBookableDay()
        {
            // The calendar's rule is at least three days ahead and no weekend. If today plus three
            // is a Saturday, the loop moves on to Monday, which is today plus five.
            var d = DateTime.Today.AddDays(3);
            while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(1);
            return d;
        }

        /// <summary>On the calendar page: moves to the month of the day, picks it, waits for its time slots.</summary>
        static void PickDay(AppSession app, DateTime day)
        {
            // "Week 1" showing means the calendar grid has been built; the extra second lets it
            // settle before any tap.
            app.RunUntil(() => Shown("Week 1"), 30, "the calendar");
            app.Run(1);
            // Only one `rightArrow` tap is made, so the day must be in the current month or the
            // next one. Later callers add 7 or 14 days and can cross into the next month.
            if (day.Month != DateTime.Today.Month)
            {
                Device.Tap("rightArrow");
                // The first-day cell of the target month shows once that month is drawn.
                app.RunUntil(() => Shown(Day(new DateTime(day.Year, day.Month, 1))), 30, "the next month");
                app.Run(1);
            }
            // A result starting with "tapped" means a button really sat at `Day(day)/button`, so
            // the day was selectable.
            Assert.StartsWith("tapped", Device.Tap(Day(day) + "/button"));
            // The slots count as loaded when the dropdown holds more than two options. Elsewhere,
            // option 1 is 09:00 and "Item 2" is 09:30.
            app.RunUntil(() => Device.Find("timeSlotList").GetComponent<Dropdown>().options.Count > 2, 30, "the time slots");
        }

        /// <summary>
        /// This returns the most recent booking for that email, which is the new one after a
        /// change, or null when there is none.
        /// </summary>
        static Booking BookingOf(string account) => BackEnd.App.Store.Bookings.LastOrDefault(b => b.Email == account);

        [Fact]
        public void NewBookingIsMadeFromCalendarSlotAndLanguage()
        {
            var account = FreshAccount();
            var app = OpenConsultation(account);
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton"), 30, "the consultation page");
            Assert.Contains("You have not booked a consultation with Amy Chan yet.", app.Screen);
            Device.Tap("PhoneConsultationPanel/bookButton");

            var day = FirstBookableDay();
            PickDay(app, day);
            Device.Tap("timeSlotList");
            // Tapping opens the dropdown list, and its entries are named "Item <index>: <text>".
            Assert.StartsWith("tapped", Device.Tap("Item 2: 09:30"));   // the second slot
            Device.Tap("langCantonese");
            app.Run(0.5f);
            Device.Tap("CalendarPanel/nextButton");
            app.RunUntil(() => app.Screen.Contains("Your consultation with Amy Chan is booked!"), 30, "the success page");

            var booking = BookingOf(account);
            // `day` is at midnight, so adding 9.5 hours gives the 09:30 start as Unix time.
            Assert.Equal(Store.Unix(day.AddHours(9.5)), booking.Start);
            Assert.Equal("zh_HK", booking.Language);
            // The phone was never typed; it comes from the seeded account's profile.
            Assert.Equal("+852 91234567", booking.Phone);
            Assert.Equal(11, booking.ItemId);   // the item of the user's coach (SKU coachamy)

            // the manage page reads the booking back in the calendar's words
            Device.Tap("backToHomeButton");
            app.RunUntil(() => Shown("ManageBookingPanel/changeBookingButton"), 30, "the booking page");
            app.Run(1);
            var screen = app.Screen;
            // The manage page shows the date in "dd MMM" form, quoted in the screen dump.
            Assert.Contains("\"" + day.ToString("dd MMM") + "\"", screen);
            Assert.Contains("timeText  \"09:30\"", screen);
            Assert.Contains("languageText  \"廣東話\"", screen);
            Assert.Contains("phoneText  \"+852 91234567\"", screen);
            // There is exactly one booking under this email, so the success page and the manage
            // page did not cause a second one to be made.
            Assert.Single(BackEnd.App.Store.Bookings, b => b.Email == account);
        }

        [Fact]
        public void ReservedBookingIsShownAndCancellingFreesItsSlot()
        {
            var account = FreshAccount();
            // The booking starts a week after the first bookable day at 14:00 and lasts 30
            // minutes. It is put straight into the store and was never made through the app.
            var start = FirstBookableDay().AddDays(7).AddHours(14);
            var booking = new Booking
            {
                Id = BackEnd.App.Store.NewBookingId(), Code = "DNA-TEST", ItemId = 11, Start = Store.Unix(start), End = Store.Unix(start.AddMinutes(30)),
                Email = account, Phone = "+852 61234567", Notes = { "zh_CN" },   // the language in a staff note
            };
            BackEnd.App.Store.Bookings.Add(booking);

            var app = OpenConsultation(account);
            app.RunUntil(() => Shown("ManageBookingPanel/changeBookingButton"), 30, "the booking page");
            app.Run(1);
            var screen = app.Screen;
            Assert.Contains("\"" + start.ToString("dd MMM") + "\"", screen);
            Assert.Contains("\"14:00\"", screen);
            // The Mandarin label comes from the "zh_CN" staff note, because the booking was stored
            // with no `Language` set.
            Assert.Contains("\"普通话\"", screen);
            Assert.Contains("\"+852 61234567\"", screen);

            Device.Tap("ManageBookingPanel/changeBookingButton");
            app.Run(0.5f);
            // `Device.Dialog` presses the named dialog button and reports "pressed ..." when the
            // button was there.
            Assert.Equal("pressed Yes, change", Device.Dialog("Yes, change"));
            app.RunUntil(() => Shown("CalendarPanel/nextButton"), 30, "the calendar page");
            // Confirming the change cancels the old booking. The server marks the same object in
            // the store with status "STOP".
            Assert.Equal("STOP", booking.StatusId);

            PickDay(app, start.Date);
            var slots = Device.Find("timeSlotList").GetComponent<Dropdown>();
            // 14:00 is offered again because the cancelled booking no longer holds that slot.
            Assert.Contains("14:00", slots.options.Select(o => o.text));

            // the change is booked from the calendar at once, with the profile's phone
            slots.value = 1;   // 09:00
            Device.Tap("langCantonese");
            app.Run(0.5f);
            Device.Tap("CalendarPanel/nextButton");
            app.RunUntil(() => app.Screen.Contains("Your consultation with Amy Chan is booked!"), 30, "the success page");
            var changed = BookingOf(account);
            Assert.Equal(Store.Unix(start.Date.AddHours(9)), changed.Start);
            Assert.Equal("zh_HK", changed.Language);
            // The new booking takes the phone from the profile, not the +852 6… number of the
            // cancelled one.
            Assert.Equal("+852 91234567", changed.Phone);
        }

        [Fact]
        public void ABookingThatCannotBeLookedUpIsNotTakenForNone()
        {
            var app = OpenConsultation(FreshAccount());
            // The server address is switched after the session opened, so the booking lookup on
            // the consultation page fails.
            Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
            // The wait allows 100 simulated seconds so that the API's retries can run out; either
            // outcome ends it.
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton") || app.Screen.Contains("Cannot connect to the server."), 100, "the lookup's end (after the API's retries)");
            // The real address is restored before the assertions, so it is back even when an
            // assertion fails.
            app.ServerUp();
            Assert.False(Shown("PhoneConsultationPanel/bookButton"), "offered a new booking");
            Assert.Contains("LaunchPanel/Text  \"Cannot connect to the server.", app.Screen);
        }

        [Fact]
        public void CalendarOffersOnlyFreeDaysThreeDaysAheadAndTurnsMonths()
        {
            var app = OpenConsultation(FreshAccount());
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton"), 30, "the consultation page");
            Device.Tap("PhoneConsultationPanel/bookButton");
            app.RunUntil(() => Shown("Week 1"), 30, "the calendar");
            app.Run(1);
            var month = DateTime.Today;
            for (var d = new DateTime(month.Year, month.Month, 1); d.Month == month.Month; d = d.AddDays(1))
            {
                // The same rule as `FirstBookableDay`: open only from today plus three and only on
                // weekdays.
                bool open = d >= DateTime.Today.AddDays(3) && d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday;
                Assert.True(open == Shown(Day(d) + "/button"), Day(d) + (open ? " should" : " should not") + " be selectable");
            }

            Device.Tap("rightArrow");
            var next = new DateTime(month.Year, month.Month, 1).AddMonths(1);
            app.RunUntil(() => Shown(Day(next)), 30, "the next month");
            Assert.Contains(next.ToString("MMMM").ToUpper() + " " + next.Year, app.Screen);
            // `month.AddDays(-month.Day + 1)` is the first day of the current month, and its cell
            // must be gone.
            Assert.False(Shown(Day(month.AddDays(-month.Day + 1))), "the old month's days are gone");
        }

        [Fact]
        public void CalendarWithoutBookableItemShowsTheMonthWithNoSelectableDay()
        {
            var app = OpenConsultation(FreshAccount("coach_nobody"));   // no Checkfront item has this coach's SKU
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton"), 30, "the consultation page");
            Device.Tap("PhoneConsultationPanel/bookButton");
            // The last day of the current month; once its cell shows, the whole month is drawn.
            var last = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1);
            app.RunUntil(() => Shown(Day(last)), 30, "the whole month");
            // No line of the screen dump names a day button, so no day can be picked.
            Assert.DoesNotContain("/button  [button]", app.Screen.Replace("\n", " ~ "));
        }

        [Fact]
        public void SlotTakenMeanwhileIsRefusedAndTheUserGoesBackToEdit()
        {
            var account = FreshAccount();
            var app = OpenConsultation(account);
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton"), 30, "the consultation page");
            Device.Tap("PhoneConsultationPanel/bookButton");
            var day = FirstBookableDay().AddDays(14);
            PickDay(app, day);
            Device.Find("timeSlotList").GetComponent<Dropdown>().value = 1;   // 09:00
            Device.Tap("langEnglish");
            // someone else books the same slot first
            BackEnd.App.Store.Bookings.Add(new Booking { Id = BackEnd.App.Store.NewBookingId(), ItemId = 11, Start = Store.Unix(day.AddHours(9)), End = Store.Unix(day.AddHours(9.5)), Email = "other@example.com" });
            Device.Tap("CalendarPanel/nextButton");
            app.RunUntil(() => app.Screen.Contains("[alert]"), 30, "the alert");
            Assert.Contains("We could not create your booking. Please choose another time.", app.Screen);
            // The refused attempt left no booking under this account.
            Assert.Null(BookingOf(account));
            Device.Dialog("Back to edit");
            // "Back to edit" goes through the loading panel and then back to the page for a new
            // booking.
            app.RunUntil(() => Shown("LaunchPanel"), 30, "the loading page");
            app.RunUntil(() => Shown("PhoneConsultationPanel/bookButton"), 30, "the consultation page again");
        }
    
        [Fact]
        public void OnboardingBooksFromItsCalendar()
        {
            // The account and the session come from the onboarding tests; this test takes over at
            // the data-verification step.
            var account = OnboardingTests.NewAccount();
            var app = OnboardingTests.StartOnboarding(account);
            Device.Tap("verifyDataView/nextButton");
            app.RunUntil(() => Device.Find("selectCoachButton") != null, 60, "the coaches");
            app.Run(4);   // the "searching" overlay
            Device.Tap("selectCoachButton");
            app.RunUntil(() => Device.Find("bookConsultationPopup/bookNowButton") != null, 60, "the consultation page");
            Device.Tap("bookConsultationPopup/bookNowButton");

            var day = FirstBookableDay();
            PickDay(app, day);
            Device.Find("timeSlotList").GetComponent<Dropdown>().value = 1;   // 09:00
            Device.Tap("langMandarin");
            // Onboarding books with the details panel's book button rather than
            // `CalendarPanel/nextButton`.
            Device.Tap("consultationDetailsPanel/bookButton");
            app.RunUntil(() => Shown("bookSuccessPanel/nextButton"), 30, "the success page");

            var booking = BookingOf(account);
            Assert.Equal(Store.Unix(day.AddHours(9)), booking.Start);
            Assert.Equal("zh_CN", booking.Language);
            // The phone is the one stored for the onboarding account.
            Assert.Equal("+852 98765432", booking.Phone);
        }
    }
}
