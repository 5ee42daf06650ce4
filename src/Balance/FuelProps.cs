namespace Balance
{
    /// <summary>
    /// A prop that burns fuel: how much it holds and starts with, how fast it burns it (per second)
    /// and the heat it gives while burning. A generator lights its room; a furnace is a stove.
    /// </summary>
    public class FuelProps : CommonProps
    {
        public FuelKind Kind;

        public float MaxFuel = 100f;

        public float StartFuel;

        public float Consumption = 1f;

        public float Heat;

        public TaskIconTag IconTag;

        public enum FuelKind
        {
            Other,
            Generator,
            Furnace
        }
    }
}
