namespace Balance
{
    /// <summary>
    /// A change of stats with a beginning, per-tick updates (when HasUpdateChanges) and an end.
    /// </summary>
    public interface IStatModifier
    {
        void OnBeginChange(Stats stats);

        void OnUpdateChange(Stats stats, double dt);

        void OnEndChange(Stats stats);

        bool HasUpdateChanges { get; }
    }
}
