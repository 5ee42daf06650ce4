/*
 * Declares TaskExecuter with three values: Any, Hero and Anomaly.
 */
namespace Balance
{
    public enum TaskExecuter
    {
        Any,
        Hero,
        Anomaly
    }
}
