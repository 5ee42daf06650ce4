/// <summary>
/// Short string codes for a slot's state, as written into room properties.
/// </summary>
public class SlotState
{
    public const string EMPTY = "EMT";
    public const string READY = "RDY";
    public const string SELECTING_PLAYER = "SLPL";
    public const string CONNECTED_PLAYER = "COPL";
    public const string CAN_BE_INVITED = "CBI";
    public const string WAS_INVITED = "WI";
}
