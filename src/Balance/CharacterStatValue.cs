/*
 * A coarse three-step scale for a character stat value: Low, Medium and High.
 */
namespace Balance
{
    public enum CharacterStatValue
    {
        Low,
        Medium,
        High
    }
}
