// Stand-in for the PlayHaven SDK (ads and promotions): the component types the game holds,
// and the free-promotion callback slot. No content is requested.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenManager : MonoBehaviour
	{
		public static System.Action FreePromoClicked;
	}

	public class PlayHavenContentRequester : MonoBehaviour
	{
	}
}
