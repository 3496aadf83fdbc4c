using UnityEngine;

/// <summary>
/// Deactivate the gameobject on awake
/// to prevent having to enable/disable 
/// via UI
/// </summary>
public class DeactivateOnAwake : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActiveRecursively(false);
    }
}
