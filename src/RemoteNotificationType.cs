/// <summary>
/// Tags of the local notifications the game books. FanUp and ShopUpdate are the first and last of
/// the contiguous range (1 to 8) that LocalNotificationManager cancels.
/// </summary>
public enum RemoteNotificationType
{
	FanUp = 1,
	ShopUpdate = 8,
}
