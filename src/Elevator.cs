/*
 * Raises the elevator transform once, when a car-layer collider enters this trigger. A coroutine
 * lifts it by 0.02 × speed each fixed update until its y reaches the start height recorded in
 * Start plus heightDelta, after which it stops moving.
 */
using System.Collections.Generic;
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public Transform elevator;
    public float speed;
    public float heightDelta;

    private bool raised;
    private float startHeight;

    void Start()
    {
        startHeight = elevator.position.y;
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
        // Set before the first step so that further trigger entries during the rise start no
        // second coroutine.
        raised = true;

        while (true)
        {
            if (elevator.position.y < startHeight + heightDelta)
            {
                Vector3 newPos = elevator.position;
                newPos.y += 0.02f * speed;
                elevator.position = newPos;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return false;
            }
        }
    }
}
