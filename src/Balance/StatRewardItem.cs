/*
 * An item type whose only added data is an array of stat rewards.
 */
namespace Balance
{
    public class StatRewardItem : Item
    {
        public Stat[] statRewards;
    }
}
