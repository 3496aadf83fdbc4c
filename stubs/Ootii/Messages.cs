// Stand-in for ootii's Message Dispatcher: the game only names the namespace com.ootii.Messages.
namespace com.ootii.Messages
{
	internal static class MessageDispatcher
	{
	}
}
