// Stand-in for PUN's TypedLobby: the game only passes null, the default lobby.
public class TypedLobby
{
}
