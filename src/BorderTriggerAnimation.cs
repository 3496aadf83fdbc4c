/// <summary>
/// Plays a smash animation and a fence or wood sound the first time the car enters this trigger.
/// Later entries do nothing until the flag is reset. In the level editor, entering edit mode
/// rewinds the animation and clears the flag so it can play again.
/// </summary>
public class BorderTriggerAnimation : UnityEngine.MonoBehaviour
{
	public UnityEngine.Animation anim;

	public UnityEngine.AudioClip smashFenceClip;

	public UnityEngine.AudioClip smashWoodClip;

	public bool fence;

	private bool played;

	private void Start()
	{
		if (Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}

	private void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (editModeEntered)
		{
			this.ResetAnim();
		}
	}

	private void OnTriggerEnter(UnityEngine.Collider acollider)
	{
		if (acollider.gameObject.layer == Layers.carLayer && !this.played)
		{
			this.anim.Play();
			if (this.fence)
			{
				AudioManager.Singleton.Play(this.smashFenceClip);
			}
			else
			{
				AudioManager.Singleton.Play(this.smashWoodClip);
			}
			this.played = true;
		}
	}

	private void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	private void ResetAnim()
	{
		// Sampling the clip at time 0 poses the object at its first frame without playing it.
		this.anim.gameObject.SampleAnimation(this.anim.clip, 0f);
		this.played = false;
	}
}
