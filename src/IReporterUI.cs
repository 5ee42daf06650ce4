/// <summary>
/// Displays the details of one log event, which it takes by reference.
/// </summary>
public interface IReporterUI
{
    void ShowReporterLogDetails(ref LogEvent log);
}
