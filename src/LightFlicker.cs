using System;
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    private float startTime;

    private int chance = 10;
    private float timeBetweenFlickers = 0.02f;

	// Use this for initialization
	void Start () 
    {
        startTime = Time.time;	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Time.time - startTime > timeBetweenFlickers)
        {
            if (UnityEngine.Random.Range(-chance, chance) == 0) // This equals a 5% chance of flickering
            {
                Flicker();
            }
            else
            {
                startTime = Time.time;
            }
        }
	}

    void Flicker()
    {
        renderer.enabled = !renderer.enabled;
    }
}
