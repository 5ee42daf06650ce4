/// <summary>
/// Byte event codes for starting scene loading and updating pause time.
/// </summary>
public class PhotonEvents
{
	public const byte START_LOADING_SCENE = 2;
	public const byte UPDATE_PAUSE_TIME = 3;
}
