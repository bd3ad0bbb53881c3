// The report a ReportSceneManager loads.
public enum ReportType
{
    /// <summary>
    /// Sent as reportType "mobile"; HScoreReport is sent as "hScoreReport".
    /// </summary>
    DNAReport,
    HScoreReport
}
