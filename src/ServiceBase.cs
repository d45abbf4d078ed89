
/// <summary>
/// Base of the game-server services (ShopService, RoomService, GameEventService, KwActionService,
/// ClothService). Each service keeps its own shared KwServerRequest and singleton and hides
/// Initialize with its own.
/// </summary>
public class ServiceBase
{
	public ServiceBase()
	{
	}

	public static void Initialize()
	{
	}
}
