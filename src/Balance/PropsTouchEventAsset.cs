/*
 * Holds the enter, exit and inside character actions that a touch trigger can share through one
 * balance asset.
 */
namespace Balance
{
	public class PropsTouchEventAsset : BalanceObject<PropsTouchEventAsset>
	{
		public ICharacterModifyAction enter;
		public ICharacterModifyAction exit;
		[FullInspector.InspectorComment("Inside action will be executed every second")]
		public ICharacterModifyAction inside;
	}
}
