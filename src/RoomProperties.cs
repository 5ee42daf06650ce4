/// <summary>
/// Short string keys for room custom properties: per-slot SDK index, Photon index and status, seed
/// and its randomness, game start and over flags, player count, save and timing values.
/// </summary>
public class RoomProperties
{
	public const string SLOT_SDK_INDEX = "RPSI";
	public const string SLOT_PHOTON_INDEX = "RPSPI";
	public const string SLOT_STATUS = "RPSS";
	public const string SEED = "SD";
	public const string IS_SEED_RANDOM = "RSD";
	public const string GAME_STARED = "GS";
	public const string PLAYERS_COUNT = "PC";
	public const string GAME_SAVE = "Save";
	public const string LAST_SAVE_TIME = "LST";
	public const string ROOM_START_TIME = "ST";
	public const string ROOM_TIME_SINCE_START = "TSS";
	public const string ROOM_TIME_IN_PAUSE = "TP";
	public const string RANDOM_ROOM_READY = "RRR";
	public const string GAME_OVER = "GO";
}
