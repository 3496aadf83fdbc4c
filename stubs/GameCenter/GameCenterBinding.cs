// Stand-in for the iOS Game Center plugin (GameCenterBinding): Game Center is not available here.
public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return false;
	}
}
