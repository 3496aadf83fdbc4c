/*
 * Lifts the platform once, on the first car-layer trigger entry, by 0.02 × speed per fixed update
 * until its y reaches the height recorded in Start plus heightDelta.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpPlatform : MonoBehaviour
{
    public Transform platform;
    public float speed;
    public float heightDelta;

    private bool raised;
    private float startHeight;

    void Start()
    {
        startHeight = platform.position.y;
    }

    void OnTriggerEnter(Collider aCollider)
    {
        if(!raised && aCollider.gameObject.layer == Layers.carLayer)
        {
            StartCoroutine(Raise());
        }
    }

    System.Collections.IEnumerator Raise()
    {
        raised = true;

        while (true)
        {
            if (platform.position.y < startHeight + heightDelta)
            {
                Vector3 newPos = platform.position;
                // The height check comes before the step, so the platform can overshoot by up to
                // one step: with speed 5 (0.1 per tick) and heightDelta 0.25, it passes 0, 0.1 and
                // 0.2 and stops at 0.3 above the start.
                newPos.y += 0.02f * speed;
                platform.position = newPos;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return false;
            }
        }
    }
}
