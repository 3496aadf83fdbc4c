/// <summary>
/// Sets this renderer to the brony material when that preference is 1, otherwise snuggle; Refresh
/// reapplies it.
/// </summary>
public class BabyHUDTextureChooser : UnityEngine.MonoBehaviour
{
	public UnityEngine.Material snuggle;

	public UnityEngine.Material brony;

	private void Start()
	{
		this.Refresh();
	}

	public void Refresh()
	{
		if (UnityEngine.PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
		{
			base.renderer.material = this.brony;
		}
		else
		{
			base.renderer.material = this.snuggle;
		}
	}
}
