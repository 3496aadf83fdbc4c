using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
	
}
