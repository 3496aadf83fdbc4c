/// <summary>
/// Holds inspector-assigned scream clip arrays for adults and for babies.
/// </summary>
public class AnimalSounds : UnityEngine.MonoBehaviour
{
	public UnityEngine.AudioClip[] screamClipsSnuggle;

	public UnityEngine.AudioClip[] babyScreamClipsSnuggle;
}
