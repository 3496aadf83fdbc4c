// Stand-in for the Core.BinarySerializer library: the game only names the namespace.
namespace Core.BinarySerializer
{
	internal static class BinaryFormat
	{
	}
}
