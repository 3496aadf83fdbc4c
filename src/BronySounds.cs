/// <summary>
/// Holds inspector-assigned scream clip arrays for adults and for babies.
/// </summary>
public class BronySounds : UnityEngine.MonoBehaviour
{
	public UnityEngine.AudioClip[] screamClips;

	public UnityEngine.AudioClip[] babyScreamClips;
}
