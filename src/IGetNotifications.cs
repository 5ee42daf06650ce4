using System.Collections.Generic;

/// <summary>
/// Supplies the fetched local notifications and the highest Android notification id.
/// </summary>
public interface IGetNotifications
{
    List<LocalNotification> GetFetchedNotifications();
    int MaxAndroidNotificationId { get; }
}
