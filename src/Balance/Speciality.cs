namespace Balance
{
    /// <summary>
    /// The ability a task depends on; a character's value of it scales how fast the task goes.
    /// </summary>
    public enum Speciality
    {
        Srtength,
        Accuracy,
        Intelligence
    }
}
