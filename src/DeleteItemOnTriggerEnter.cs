using System.Linq;
using UnityEngine;

/// <summary>
/// Easy method to use a sensor to delete an item from the level (e.g. intro animation camera trigger)
/// </summary>
public class DeleteItemOnTriggerEnter : MonoBehaviour
{
    public GameObject itemToDelete; // Set via inspector
    
    private bool triggered;

    void OnTriggerEnter(Collider aCollider)
    {
        if (aCollider.gameObject.layer == Layers.carLayer && !triggered)
        {
            Destroy(itemToDelete);
            triggered = true;
        }
    }
}
