// Stand-in for WellFired's Unity tools: the game only names the namespace WellFired.
namespace WellFired
{
	internal static class WellFiredTools
	{
	}
}
