namespace MivaVik
{
    // Period of the log history views, in the order of their selector (index 0..3).
    public enum DatePeriod
    {
        All,
        Month,
        Week,
        Day
    }
}
