using UnityEngine;

// Moving a rigidbody through the rigidbody is better than animating it or moving the transform
// http://unity3d.com/support/documentation/ScriptReference/Rigidbody.html
public class Piston : MonoBehaviour
{
    public float distanceDownToMove = 5;
    public float speed = 10;

    private float topHeight;
    private float bottomHeight;
    private bool downDir = true;
	void Start ()
    {
        topHeight = rigidbody.position.y;
        bottomHeight = topHeight - distanceDownToMove;
	}
	
	// Physics loop
	void FixedUpdate () 
    {
        if (downDir)
        {
            MoveDown(true);
        }
        else
        {
            MoveDown(false);
        }
	}

    private void MoveDown(bool down)
    {
        int dir = down ? -1 : 1;

        Vector3 currentPos = rigidbody.position;
        rigidbody.MovePosition(new Vector3(currentPos.x, currentPos.y + speed * dir * 0.01f, currentPos.z));

        if ((rigidbody.position.y < bottomHeight) && downDir || 
            rigidbody.position.y > topHeight && !downDir) //        if destination is reached
        {
            downDir = !downDir;                                           // change direction
        }
    }
}
