/// <summary>
/// Notification identifiers with explicit values 5000 to 5002, so reordering never changes them.
/// </summary>
public enum NOTIFICATION_ID
{
    DORMANCY_USER = 5000,
    DAILY_REWARD = 5001,
    AP_RECOVERED = 5002
}
