/*
 * Handles bookings against the CheckFront host through API.I, sending Basic credentials built from
 * the system configuration with every request. Creating a booking is a chain of requests:
 * createBooking stores the caller's callback, resolves the item id from the SKU, asks for a rate
 * slip for the times in creatingBooking, opens a booking session with that slip, then posts the
 * customer form. The chain's reply handlers report through the stored callback and then clear it.
 * Other public calls find the user's current booking by email, cancel a booking, and list open
 * dates and time slots for the item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BestHTTP;
using BestHTTP.Authentication;
using BestHTTP.Forms;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using UnityEngine;

/// <summary>
/// Exposed only through the lazily created instance in I; callers are expected to fill
/// creatingBooking before calling createBooking.
/// </summary>
public class BookingManager : MonoBehaviour
{
    private Credentials credentials =
        new Credentials(AuthenticationTypes.Basic,
        SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiKey,
        SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiSecretKey);

    /// <summary>
    /// Input for createBooking: getBookingSlip reads startTime and endTime,
    /// performSubmitBookingInfo reads language, note and contactPhone, so these must be set before
    /// the call.
    /// </summary>
    public Booking creatingBooking = new Booking();

    /// <summary>
    /// Backing field for I; it is only assigned inside that getter.
    /// </summary>
    private static BookingManager _instance;
    /// <summary>
    /// Plain data holder; getReservedBooking fills id, reference, status, times, phone and
    /// language, while creation reads its own subset.
    /// </summary>
    public class Booking
    {
        public string bookingId;
        public string status;
        public string language;
        public string note;
        public DateTime startTime;
        public DateTime endTime;
        public string contactPhone;
        public string referenceNumber;
    }

    [System.Serializable]
    private class CreateBookingParam : BaseParam
    {
        public Dictionary<string, string> form = new Dictionary<string, string>();
    }

    /// <summary>
    /// Holds the createBooking caller across the multi-request chain; each terminal handler calls
    /// it and then sets it to null so it is used once.
    /// </summary>
    private System.Action<bool, string> createBookingCallback = null;
    /// <summary>
    /// On first access creates a GameObject kept across scene loads, names it, and attaches this
    /// component, so every caller shares one instance and its cached item id.
    /// </summary>
    public static BookingManager I
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                DontDestroyOnLoad(go);
                go.name = "BookingManager";
                _instance = go.AddComponent<BookingManager>();
                _instance.credentials =
                    new Credentials(AuthenticationTypes.Basic,
                    SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiKey,
                    SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiSecretKey);
            }
            return _instance;
        }
    }

    /// <summary>
    /// A second call before the first chain ends replaces the stored callback, so only the newest
    /// caller hears the result.
    /// </summary>
    public void createBooking(System.Action<bool, string> callback)
    {
        createBookingCallback = callback;
        getBookingSlip();
    }

    /// <summary>
    /// Cached item id, kept for the life of the instance; it is not keyed by SKU, so once set it is
    /// returned for whatever SKU is passed later.
    /// </summary>
    string itemId = null;
    /// <summary>
    /// Fetches the "item" list, scans each entry for an sku equal to the requested one and returns
    /// its item_id. Reports (true, null) when nothing matches, (false, message) when the request
    /// fails or parsing throws; callers treat a null id as failure.
    /// </summary>
    void getItemIdFromSku(string sku, System.Action<bool, string> callback)
    {
        if (itemId != null)
        {
            if (callback != null)
                callback(true, itemId);
        }
        else
        {
            API.I.getRequest(new APICallback((bool success, string msg) =>
            {
                if (success)
                {
                    // when success,get first object(id) which sku is selected one
                    try
                    {
                        JSONObject result = new JSONObject(msg);
                        if (result.HasField("items"))
                        {
                            List<string> keys = result["items"].keys;
                            foreach (string key in keys)
                            {
                                JSONObject item = result["items"][key];
                                // string.Equals is an ordinal, case-sensitive match, so the SKU
                                // must match the server's casing exactly; getSku lowercases the
                                // coach-based SKU.
                                if (item.HasField("sku") && sku.Equals(item["sku"].str))
                                {
                                    // ToString gives the JSON text of the value, so a numeric id
                                    // becomes its digits; storing it in the field first lets later
                                    // lookups skip the request.
                                    itemId = item["item_id"].ToString();
                                    if (callback != null)
                                        callback(true, itemId);
                                    return;
                                }
                            }
                            if (callback != null)
                            {
                                Debug.Log("cannot find checkfront item id for sku: " + sku);
                                // Success with a null id marks "request worked, item unknown",
                                // which every caller in this class turns into a failure.
                                callback(true, null);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        AlreDex.Logger.Log(exp);
                        if (callback != null)
                            callback(false, exp.Message);
                        return;
                    }
                }
                else
                {
                    if (callback != null)
                        callback(false, msg);
                }
            }), "item", APIHost.CheckFront, credentials);
        }
    }

    /// <summary>
    /// Sets the booking's status to STOP with notify 1 via booking/{id}/update. The callback gets
    /// true only when request.status is exactly "OK"; any other status yields the localized
    /// booking_not_available message.
    /// </summary>
    public void cancelBooking(string bookingId, System.Action<bool, string> callback)
    {
        var dict = new Dictionary<string, object>();
        dict.Add("status_id", "STOP");
        dict.Add("notify", 1);

        API.I.postRequest(new APICallback((bool success, string response) =>
        {
            try
            {
                // The body is parsed before success is checked; an exception anywhere in this
                // block is only logged and the callback is not called.
                var result = new JSONObject(response);
                var request = result["request"];
                if (success)
                {
                    string status = string.Empty;
                    request.GetField(ref status, "status");
                    
                    if (callback != null)
                        callback(status.Equals("OK"), status.Equals("OK") ? null : LocalizationManager.I.getVal("booking_not_available"));
                }
                else
                {
                    // Transport failure is reported with the localized server-connection message
                    // rather than the raw response.
                    if (callback != null)
                        callback(false, LocalizationManager.I.getVal("connectToServerFail"));
                }
            }
            catch (Exception exp)
            {
                AlreDex.Logger.Log(exp);
            }
        }), "booking/" + bookingId + "/update", dict, APIHost.CheckFront, credentials);
    }

    /// <summary>
    /// Runs three nested GETs: the bookings for the user's lowercased, URL-escaped email, then the
    /// chosen booking's details, then its notes. The first index entry whose status_name is not
    /// void or cancelled (case-insensitive) is used; when none qualifies or the index block is
    /// absent the callback gets (true, null, null).
    /// </summary>
    public void getReservedBooking(System.Action<bool, string, Booking> callback)
    {
        Booking booking = null;
        API.I.getRequest(new APICallback((bool success, string response) =>
        {
            try
            {
                if(success)
                {
                    JSONObject result = new JSONObject(response);

                    //# get booking id:
                    var index = result["booking\\/index"];
                    if (index != null && index.keys != null)
                    {
                        // Stays 0 if the chosen entry has no booking_id field.
                        int booking_id = 0;
                        foreach (string key in index.keys)
                        {
                            var item = index[key]; ;
                            string status = string.Empty;
                            item.GetField(ref status, "status_name");
                            if (!status.ToLower().Equals("void") && !status.ToLower().Equals("cancelled"))
                            {
                                booking = new Booking();
                                item.GetField(ref booking.referenceNumber, "code");
                                item.GetField(ref booking.status, "status_name");
                                item.GetField(ref booking_id, "booking_id");
                                // Stops at the first usable booking, so later entries are ignored
                                // even if also active.
                                break;
                            }
                        }
                        if(booking == null)
                        {
                            if (callback != null)
                                callback(true, null, null);
                            return;
                        }
                        booking.bookingId = booking_id.ToString();

                        API.I.getRequest(new APICallback((bool detailSuccess, string detailResponse) =>
                        {
                            if (detailSuccess)
                            {
                                // Reuses the captured result variable for the detail response.
                                result = new JSONObject(detailResponse);
                                var bookingItem = result["booking"];
                                if (bookingItem != null)
                                {
                                    long start_time = 0;
                                    // start_date and end_date are Unix seconds, converted to local
                                    // time by UnixTimeStampToDateTime.
                                    bookingItem.GetField(ref start_time, "start_date");
                                    booking.startTime = UnixTimeStampToDateTime(start_time);

                                    long end_time = 0;
                                    bookingItem.GetField(ref end_time, "end_date");
                                    booking.endTime = UnixTimeStampToDateTime(end_time);

                                    Debug.Log("start time minute: " + booking.startTime.Minute + ", end time minute: " + booking.endTime.Minute);
                                    // Rounds minutes up to the next quarter hour, e.g. 10:07 gives
                                    // 7 % 15 = 7, min = 8, so 10:15; 10:30 stays as is. Seconds
                                    // are left untouched.
                                    if(booking.startTime.Minute %15 != 0)
                                    {
                                        int min = 15 - (booking.startTime.Minute % 15);
                                        booking.startTime = booking.startTime.AddMinutes(min);
                                    }
                                    if (booking.endTime.Minute % 15 != 0)
                                    {
                                        int min = 15 - (booking.endTime.Minute % 15);
                                        booking.endTime = booking.endTime.AddMinutes(min);
                                    }

                                    bookingItem.GetField(ref booking.contactPhone, "customer_phone");
                                    // Captured now so the note callback can fall back to
                                    // meta.customer_language.
                                    var metaObj = bookingItem["meta"];

                                    API.I.getRequest(new APICallback((bool noteSuccess, string noteResponse) =>
                                    {
                                        if (noteSuccess)
                                        {
                                            result = new JSONObject(noteResponse);
                                            booking.language = string.Empty;
                                            List<JSONObject> notes = result["note"].list;
                                            if (notes != null)
                                            {
                                                foreach (JSONObject it in notes)
                                                {
                                                    // Joins every note body with single spaces: bodies
                                                    // "en" then "fr" give ("" + " en").Trim() = "en",
                                                    // then "en fr".
                                                    if (it["body"] != null)
                                                        booking.language = (booking.language + " " + it["body"].str).Trim();
                                                }
                                            }

                                            // Only when no note text was found is
                                            // customer_language from the booking's meta used.
                                            if(booking.language.Length.Equals(0) && metaObj != null)
                                                metaObj.GetField(ref booking.language, "customer_language");

                                            if (callback != null)
                                                callback(true, null, booking);
                                        }
                                        else
                                        {
                                            if (callback != null)
                                                callback(false, detailResponse, null);
                                        }
                                    }), "booking/" + booking_id + "/note", APIHost.CheckFront, credentials);
                                }
                                else
                                {
                                    if (callback != null)
                                        callback(false, detailResponse, null);
                                }
                            }
                            else
                            {
                                if (callback != null)
                                    callback(false, detailResponse, null);
                            }
                        }), "booking/" + booking_id, APIHost.CheckFront, credentials);
                    }
                    else
                    {
                        // A missing index counts as "no booking" (success with null), not as an
                        // error.
                        Debug.Log("booking index block not found");
                        if (callback != null)
                            callback(true, null, null);
                    }
                }
                else
                {
                    if (callback != null)
                        callback(false, response, null);
                }
            }
            catch (Exception exp)
            {
                // Exceptions from parsing the index or details are only logged; the callback is
                // not called.
                AlreDex.Logger.Log(exp);
            }
        }), "booking?customer_email=" + WWW.EscapeURL(User.I.email.ToLower()), APIHost.CheckFront, credentials);
    }

    /// <summary>
    /// One bookable slot: start and end as Unix seconds taken from the item's rate timeslots, plus
    /// the server's start_time text for display.
    /// </summary>
    public class BookingTimeSlot
    {
        public string displayStr;
        public long startUnixTime;
        public long endUnixTime;
        public BookingTimeSlot(long startUnixTime, long endUnixTime, string displayStr)
        {
            this.startUnixTime = startUnixTime;
            this.endUnixTime = endUnixTime;
            this.displayStr = displayStr;
        }
    }

    /// <summary>
    /// Resolves the item id, then requests item/{id}/cal for the range formatted as yyyyMMdd. A
    /// calendar day is returned only if its value is the number 1 and it lies at least three days
    /// after today; an empty list means success with nothing open.
    /// </summary>
    public void getAvaialableDates(DateTime fromDate, DateTime toDate, System.Action<bool, List<DateTime>> callback)
    {
        getItemIdFromSku(getSku(), (bool success, string _itemId) =>
        {
            if (success && _itemId != null)
            {
                string param = string.Format("item/{0}/cal?start_date={1}&end_date={2}", _itemId, fromDate.ToString("yyyyMMdd"), toDate.ToString("yyyyMMdd"));
                API.I.getRequest(new APICallback((bool _success, string msg) =>
                {
                    if (_success)
                    {
                        try
                        {
                            JSONObject result = new JSONObject(msg);
                            List<DateTime> availableDates = new List<DateTime>();

                            if (result.HasField("item") && result["item"].HasField("cal"))
                            {
                                JSONObject cal = result["item"]["cal"];
                                foreach (string dt in cal.keys)
                                {
                                    DateTime date;
                                    // Keys that do not parse as yyyyMMdd are skipped silently.
                                    if (DateTime.TryParseExact(dt, "yyyyMMdd", LocalizationManager.I.currentCulture, System.Globalization.DateTimeStyles.None, out date))
                                    {
                                        if (cal[dt].IsNumber && cal[dt].i == 1)
                                        {
                                            // Both sides are midnight values, so the difference is
                                            // whole days: a date three days after today passes,
                                            // two days after does not.
                                            if ((date - DateTime.Now.Date).TotalDays >= 3)
                                            {
                                                availableDates.Add(date);
                                            }
                                        }
                                    }
                                }
                            }
                            if (callback != null)
                                callback(true, availableDates);
                            return;
                        }
                        catch (Exception exp)
                        {
                            // A parse exception is only logged; the callback is not called on this
                            // path.
                            AlreDex.Logger.Log(exp);
                        }
                    }
                    else
                    {
                        if (callback != null)
                            callback(false, null);
                    }
                    return;
                }), param, APIHost.CheckFront, credentials);
            }
            else
            {
                // Item lookup failure or unknown SKU yields (false, null).
                if (callback != null)
                    callback(false, null);
                return;
            }
        });
    }

    /// <summary>
    /// Resolves the item id, asks for the item's rates on the given start date and lists the time
    /// slots of the first date in rate.dates whose availability count A is above zero. Failure of
    /// the id lookup returns an empty list rather than null.
    /// </summary>
    public void getAvaialableTimeslots(DateTime date, System.Action<bool, List<BookingTimeSlot>> callback)
    {
        DateTime fromDate = date;
        DateTime toDate = date.AddDays(1);
        getItemIdFromSku(getSku(), (bool success, string _itemId) =>
        {
            if (success && _itemId != null)
            {
                string param = string.Format("item/{0}?start_date={1}", _itemId, fromDate.ToString("yyyyMMdd"), toDate.ToString("yyyyMMdd"));
                API.I.getRequest(new APICallback((bool _success, string msg) =>
                {
                    try
                    {
                        List<BookingTimeSlot> availableTimeslots = new List<BookingTimeSlot>();
                        JSONObject result = new JSONObject(msg);
                        if (result.HasField("item") && result["item"].HasField("rate") && result["item"]["rate"].HasField("dates"))
                        {
                            JSONObject dates = result["item"]["rate"]["dates"];
                            // Only the first key of dates is read, so slots of any further dates
                            // in the response are ignored.
                            if (dates.keys.Count > 0 && dates[dates.keys[0]].HasField("timeslots"))
                            {
                                JSONObject slots = dates[dates.keys[0]]["timeslots"];
                                for (int i = 0; i < slots.Count; i++)
                                {
                                    JSONObject item = slots[i];
                                    // A is taken as the number of open places; slots with 0 are
                                    // left out.
                                    long avaiableCnt = item["A"].i;
                                    if (avaiableCnt > 0)
                                    {
                                        string startTime = item["start_time"].str;
                                        long startUnixTime = item["start_date"].i;
                                        long endUnixTime = item["end_date"].i;

                                        Debug.Log("starttime: " + startTime + ", startUnixTime: " + startUnixTime + ", endUnixTime: " + endUnixTime);

                                        availableTimeslots.Add(new BookingTimeSlot(startUnixTime, endUnixTime, startTime));
                                    }
                                }
                            }
                        }
                        if (callback != null)
                        {
                            Debug.Log("avaliable timeslot cnt: " + availableTimeslots.Count);
                            callback(true, availableTimeslots);
                        }
                        return;
                    }
                    catch (Exception exp)
                    {
                        AlreDex.Logger.Log(exp);
                    }
                }), param, APIHost.CheckFront, credentials);
            }
            else if (callback != null)
                callback(false, new List<BookingTimeSlot>());
        });
    }

    /// <summary>
    /// Step two of creation: with the resolved item id, requests the item's rate for the chosen
    /// date and start/end times, and hands the reply to onGetBookingSlipDone.
    /// </summary>
    private void getBookingSlip()
    {
        getItemIdFromSku(getSku(), (bool success, string _itemId) =>
        {
            // Routing failure through onGetBookingSlipDone makes the stored callback fire; for an
            // unknown SKU the message is null.
            if (!success || _itemId == null)
            {
                onGetBookingSlipDone(false, _itemId);
                return;
            }
            // E.g. a start at 14:30 and end at 15:30 give
            // start_date=yyyyMMdd&start_time=14:30&end_time=15:30 (24-hour clock).
            string param = "start_date=" + creatingBooking.startTime.ToString("yyyyMMdd");
            param += "&start_time=" + creatingBooking.startTime.ToString("HH:mm");
            param += "&end_time=" + creatingBooking.endTime.ToString("HH:mm");
            // Uses the itemId field, which getItemIdFromSku has set by the time this callback
            // runs.
            API.I.getRequest(new APICallback(onGetBookingSlipDone), "item/" + itemId + "?" + param, APIHost.CheckFront, credentials);
        });
    }

    /// <summary>
    /// For product code "fit" the SKU comes from the selected coach with underscores removed and
    /// lowercased, e.g. "coach_a" becomes "coacha"; otherwise the configured booking item SKU is
    /// used.
    /// </summary>
    private string getSku()
    {
        if (SystemConfigManager.I.currentConfiguration.productCode == "fit")
            return User.I.selectedCoach.Replace("_", string.Empty).ToLower();

        return SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.bookingItemSku;
    }

    /// <summary>
    /// Step three: requests a booking session for the slip with a GET carrying slip[] in the query
    /// string; the reply goes to the given callback.
    /// </summary>
    private void createBookingSession(string slip, APICallback callback)
    {
        var bookingParam = new Dictionary<string, object>();
        bookingParam.Add("slip[]", slip);

        API.I.getRequest(callback, "booking/session_id?slip[]=" + slip, APIHost.CheckFront, credentials);
    }

    /// <summary>
    /// Reads item.rate.slip from the rate reply (empty if absent, and still sent), opens a session
    /// with it and, when the session reply is successful, submits the form with its id.
    /// </summary>
    private void onGetBookingSlipDone(bool success, string msg)
    {
        string slip = string.Empty;
        if (success)
        {
            JSONObject result = new JSONObject(msg);
            JSONObject item = result["item"];
            if (item.HasField("rate"))
            {
                JSONObject rate = item["rate"];
                if (rate != null)
                    rate.GetField(ref slip, "slip");
            }
            Debug.Log("slip:" + slip);

            createBookingSession(slip, new APICallback((bool isSuccess, string sessionMsg) =>
            {
                if (isSuccess)
                {
                    result = new JSONObject(sessionMsg);
                    // The session id is read from booking.session.id; a differently shaped reply
                    // throws here.
                    string sessionId = result["booking"]["session"]["id"].str;
                    Debug.Log("session id: " + sessionId);
                    performSubmitBookingInfo(sessionId);
                }
                else
                {
                    Debug.Log("createBookingSession not success: " + sessionMsg);
                    if (createBookingCallback != null)
                        createBookingCallback(isSuccess, sessionMsg);

                    // Cleared after reporting so the callback is used once.
                    createBookingCallback = null;
                }
            }));
        }
        else
        {
            if (createBookingCallback != null)
                createBookingCallback(success, msg);

            createBookingCallback = null;
        }
    }

    /// <summary>
    /// Final step: posts booking/create with the session id and customer form. Language is sent
    /// both as a form field and as a top-level parameter, the note only when non-empty, and the
    /// coach field is the localized text for the key selectedCoach + "_name".
    /// </summary>
    private void performSubmitBookingInfo(string sessionId)
    {
        var submitParam = new Dictionary<string, object>();
        submitParam.Add("form[customer_language]", creatingBooking.language);
        submitParam.Add("language", creatingBooking.language);
        Debug.Log("creatingBooking.language: " + creatingBooking.language);
        if (!string.IsNullOrEmpty(creatingBooking.note))
            submitParam.Add("form[note]", creatingBooking.note);

        submitParam.Add("form[customer_coach]", LocalizationManager.I.getVal(User.I.selectedCoach + "_name"));
        string fullname = User.I.firstname + " " + User.I.lastname;
        // E.g. empty first and last names give " ", which trims to length 0, so the username is
        // sent instead.
        if (fullname.Trim().Length == 0)
            submitParam.Add("form[customer_name]", User.I.username);
        else
            submitParam.Add("form[customer_name]", fullname.Trim());

        // Lowercased like the email used by getReservedBooking, so bookings made here are found by
        // that lookup.
        submitParam.Add("form[customer_email]", User.I.email.ToLower());
        // Appending string.Empty turns a null phone into an empty string.
        submitParam.Add("form[customer_phone]", creatingBooking.contactPhone + string.Empty);
        Debug.Log("User.I.phone: " + User.I.phone);
        submitParam.Add("session_id", sessionId);
        API.I.postRequest(new APICallback(onCreateBookingDone), "booking/create", submitParam, APIHost.CheckFront, credentials);
    }
    /// <summary>
    /// Adds the seconds to the UTC epoch and converts to local time, e.g. 3600 is one hour past the
    /// epoch in UTC, shown in the device's zone.
    /// </summary>
    DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }

    /// <summary>
    /// Turns a successful HTTP reply into success only if request.status is "ok" in any casing;
    /// then msg is emptied, otherwise the raw reply is passed to the caller.
    /// </summary>
    private void onCreateBookingDone(bool success, string msg)
    {
        if (success)
        {
            JSONObject result = new JSONObject(msg);
            JSONObject request = result["request"];
            string status = string.Empty;
            request.GetField(ref status, "status");
            Debug.Log("create booking status: " + status);

            if ("ok".Equals(status.ToLower()))
            {
                success = true;
                msg = string.Empty;
            }
            else
            {
                success = false;
            }
        }

        if (createBookingCallback != null)
            createBookingCallback(success, msg);

        // Cleared whatever the outcome so a later stray reply cannot reach an old caller.
        createBookingCallback = null;
    }
}
