// Period of the home history chart: 7 days, 28 days or 12 months (FitChartController).
public enum HomeHistoryPeriod
{
    Week,
    Month,
    Year
}
