/*
 * Passes exactly when the secret achievement game setting is enabled.
 */
namespace Balance
{
    public class SecretAchievementEnabledTrigger : ITriggerCondition
    {
        public override bool CanTrigger(CharacterEntity character)
        {
            return B.gameSettings.SecretAchievement;
        }
    }
}
