// Stand-in for Photon Chat's AuthenticationValues: the user id a chat client connects with.
namespace ExitGames.Client.Photon.Chat
{
    public class AuthenticationValues
    {
        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }
}
