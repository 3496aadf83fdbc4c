/// <summary>
/// Opens the death menu when the car's trigger stays on ground for more than flipTimeOut seconds
/// without a break. Leaving the ground resets the timer, and nothing counts while game events are
/// off.
/// </summary>
public class CarFlip : UnityEngine.MonoBehaviour
{
	public float groundTimer;

	public float flipTimeOut = 3f;

	private void OnTriggerStay(UnityEngine.Collider acollider)
	{
		if (!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		if (acollider.gameObject.layer == Layers.groundLayer)
		{
			this.groundTimer += UnityEngine.Time.deltaTime;
			if (this.groundTimer > this.flipTimeOut)
			{
				// The timer resets before the menu opens, so it must build up again from zero to
				// fire once more.
				this.groundTimer = 0f;
				GameController.singleton.ShowDeathMenu();
			}
		}
	}

	private void OnTriggerExit(UnityEngine.Collider acollider)
	{
		if (!GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		if (acollider.gameObject.layer == Layers.groundLayer)
		{
			this.groundTimer = 0f;
		}
	}
}
