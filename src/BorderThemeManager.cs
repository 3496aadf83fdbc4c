/// <summary>
/// Holds forest and desert materials; removes itself at Awake unless running on iOS.
/// </summary>
public class BorderThemeManager : UnityEngine.MonoBehaviour
{
	public UnityEngine.Material forestMat;

	public UnityEngine.Material desertMat;

	private void Awake()
	{
		if (!Platforms.IsiOS)
		{
			UnityEngine.Object.Destroy(this);
		}
	}
}
