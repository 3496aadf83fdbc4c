using UnityEngine;

public class MedalScale : MonoBehaviour 
{
	public GameObject[] medalPlanes;
	
	private int i;
	
	private void PresentMedal(GameObject medal)//This is for level complete, getting a medal
	{
		medal.renderer.enabled = true;
		
		iTween.MoveFrom(medal, iTween.Hash("position", new Vector3(-7f, 7f, 0f), "time", 1f));
		iTween.ScaleFrom(medal, iTween.Hash("scale", new Vector3(32f, 32f, 32f), "time", 1, "easetype", iTween.EaseType.easeOutQuad));
		iTween.PunchScale(medal, iTween.Hash("amount", new Vector3(15f, 15f, 15f), "delay", 0.75f, "time", 1));		
		iTween.MoveTo(medal, iTween.Hash("position", new Vector3(-4f + (i * 1.7f), -5f, 0f), "time", 1.5f, "delay", 1.8f));
		iTween.ScaleTo(medal, iTween.Hash("scale", new Vector3(5f, 5f, 5f), "time", 1.5f, "delay", 1.8f));
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Space) && i < medalPlanes.Length)//Just want to see if this is animating correctly
		{
			PresentMedal(medalPlanes[i]);
			i++;
		}
	}
}
