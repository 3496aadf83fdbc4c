using UnityEngine;
using System.Collections;

public class DropShip : MonoBehaviour {

    public bool dropped = false;

    // we will drop cargos that are randomly selected from this list
    public GameObject[] cargos;

    // random velocity amount (in z axis) to be added to dropping cargos.
    public Vector2 velocityZRandomness;

    // this is the prefab for the parachute that the drop ship uses
    public GameObject parachutePrefab;
	
	// drop ship needs access to the car to get its rigidbody
	// so it can add car speed to dropping immigrants
	private Rigidbody carRigidbody;
	
    // internal variables for physics
    private GameObject parachute;
    private Rigidbody rb;
    private float oldRigidbodyDrag;

    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            Destroy(this.gameObject);
        }
        else
        {
			carRigidbody = GameObject.Find("/Car").GetComponent<Rigidbody>();
            StartCoroutine(FlyAcross());
        }
    }

    IEnumerator FlyAcross()
    {
        while (true)
        {
            if (this.transform.position.z > -15)
            {
                Vector3 newPos = this.transform.position;
                newPos.z -= Time.deltaTime * 3;
                this.transform.position = newPos;
            }

            if (this.transform.position.z < 0 && !dropped)
            {
                dropped = true;
                DropCargo(cargos[Random.Range(0, cargos.Length)]);
            }

            yield return null;
        }
    }

    void DropCargo(GameObject cargo)
    {
        Vector3 dropPosition = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1, Camera.main.transform.position.x));
        dropPosition.x -= 3;

        GameObject instantiatedCargo = Instantiate(cargo, dropPosition, Quaternion.identity) as GameObject;

        rb = instantiatedCargo.GetComponentInChildren<Rigidbody>();
		
		float zVelocity = carRigidbody.velocity.z + UnityEngine.Random.Range(velocityZRandomness.x, velocityZRandomness.y);
        rb.velocity = new Vector3(0, 0, zVelocity);

        SetRbDrag(0.3f);

        parachute = Instantiate(parachutePrefab, dropPosition, Quaternion.Euler(270, 270, 0)) as GameObject;
        parachute.transform.parent = rb.transform;

        // if dropping an immigrant, instruct the final immigrant to the right place!
        if (instantiatedCargo.GetComponent<Immigrant>() != null)
        {
            instantiatedCargo.transform.parent = GameObject.Find("allImmigrants").transform;
            rb.AddTorque(Random.Range(-5, 5), 0, 0);
        }
        if (instantiatedCargo.GetComponent<TNT>() != null)
        {
            instantiatedCargo.GetComponent<TNT>().explosionForce = instantiatedCargo.GetComponent<TNT>().explosionForce * 2;
        }
    }

    void OnTriggerEnter(Collider col)
    {
		print (col.gameObject.name);
        if (col.gameObject.name == "cargoTrigger")
        {
            Destroy(parachute);
            ResetRbDrag();
        }
    }

    void SetRbDrag(float drag)
    {
        oldRigidbodyDrag = rb.drag;
        rb.drag = drag;
    }

    void ResetRbDrag()
    {
        rb.drag = oldRigidbodyDrag;
    }
	
}
