/// <summary>
/// Holds a settable date format string, defaulting to four-digit year, two-digit month and
/// two-digit day.
/// </summary>
public class PhoneConsultationConfig
{
    public string PhoneConsultationBookingDateFormat = "yyyy-MM-dd";
}
