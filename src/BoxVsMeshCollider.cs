using UnityEngine;
 
public class BoxVsMeshCollider : MonoBehaviour
{
    //details we need about the objects for the test
    private Rigidbody[] rigidbodies;
    private Vector3[] startPositions;
    public Vector3 rbVelocity;

    //our colliders 
    public GameObject[] colliders;

    //references to what one we are using this test
    private int colliderIdx;

    void Awake()
    {
        rigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        startPositions = new Vector3[rigidbodies.Length];

        for(int i = 0; i < rigidbodies.Length; i++)
        {
            Rigidbody rb = rigidbodies[i];
            rb.isKinematic = true;
            startPositions[i] = rb.transform.position;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {//start the test
            LaunchSpheres();
        }

        if(Input.GetKeyDown(KeyCode.RightShift))
        {//change the box collider we are using
            SwitchColliders();
        }

        if(Input.GetKeyDown(KeyCode.R))
        {//similar to the load level function in a real level, move objects back to their starting positions
            ResetRigidbodies();
        }
    }

    private void LaunchSpheres()
    {
        foreach(Rigidbody rb in rigidbodies)
        {
            rb.isKinematic = false;
            rb.velocity = rbVelocity;
        }
    }

    private void SwitchColliders()
    {
        //turn off the one we are using currently and turn on the one we want to test
        colliders[colliderIdx].SetActiveRecursively(false);
        colliderIdx++;
        if(colliderIdx == colliders.Length)
            colliderIdx = 0;
        colliders[colliderIdx].SetActiveRecursively(true);             
    }

    private void ResetRigidbodies()
    {
        for(int i = 0; i < rigidbodies.Length; i ++)        
        {
            Rigidbody rb = rigidbodies[i];
            rb.transform.position = startPositions[i];
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
        }
    }

    void OnGUI()
    {
        GUILayout.Label(colliders[colliderIdx].name);              //print name of the current collider we are using
    }
}
