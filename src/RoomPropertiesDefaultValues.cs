/// <summary>
/// Values marking an empty slot's SDK and Photon ids and a character with no owner.
/// </summary>
public class RoomPropertiesDefaultValues  
{
	public const string EMPTY_SLOT_SDK_ID = "0";
	public const int EMPTY_SLOT_PHOTON_ID = -1;
	public const int NO_CHARACTER_OWNER = -1;
}
