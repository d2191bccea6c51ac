using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
	public Vector3 rotation;
    public Space space = Space.Self;
	
	// Update is called once per frame
	void Update () {
        // Scaling by deltaTime makes the rotation degrees per second, whatever the frame rate.
        transform.Rotate(this.rotation * Time.deltaTime, space);
	}
}
