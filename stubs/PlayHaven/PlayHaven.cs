// Stand-in for the PlayHaven SDK (ads and promotions): the component types the game holds,
// the free-promotion callback slot, and a content request, which is printed and not sent.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenManager : MonoBehaviour
	{
		public static System.Action FreePromoClicked;
	}

	public class PlayHavenContentRequester : MonoBehaviour
	{
		public string placement;

		public void Request()
		{
			System.Console.WriteLine("PlayHaven: content request " + placement);
		}
	}
}
