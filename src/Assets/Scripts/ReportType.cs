// The report a ReportController loads.
public enum ReportType
{
    DNAReport,
    HScoreReport
}
