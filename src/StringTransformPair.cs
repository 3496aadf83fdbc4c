using UnityEngine;

// A name and the transform it stands for (a menu screen and its camera anchor).
[System.Serializable]
public class StringTransformPair
{
	public string name;
	public Transform t;
}
