/// <summary>
/// Short string keys for per-player custom properties covering character sync, creation, readiness,
/// SDK mapping, save updates and reconnection.
/// </summary>
public class PlayerProperties
{
	public const string CHARACTER_SYNC_POINT = "CSYNC";
	public const string CHARACTER_CREATED = "CSCRD";
	public const string CHARACTER_READY_FOR_GAME = "CRFG";
	public const string SDK_MAPPING_ID = "SMID";
	public const string READY_TO_START_GAME = "RTSG";
	public const string SAVE_WAS_UPDATED = "DFZS";
	public const string RECONNECTING = "R";
}
