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
		bool flag = UnityEngine.PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1;
		if (flag)
		{
			base.renderer.material = this.brony;
		}
		else
		{
			base.renderer.material = this.snuggle;
		}
	}
}
