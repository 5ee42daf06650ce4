namespace Balance
{
    /// <summary>
    /// Which of the base's zone lists a game plays: the common ones, the final ones or the tutorial.
    /// </summary>
    public enum ZoneListType
    {
        Common,
        Final,
        Tutorial
    }
}
