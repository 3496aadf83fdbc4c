using UnityEngine;

public class RotateUserProfile : MonoBehaviour 
{
	private float rotationsPerMinute = 10.0f;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(0f, 6.0f * rotationsPerMinute * Time.deltaTime, 0f);
	}
}
