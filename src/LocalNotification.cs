/// <summary>
/// A notification the device fetched for the game, as IGetNotifications hands them out.
/// </summary>
public class LocalNotification
{
}
