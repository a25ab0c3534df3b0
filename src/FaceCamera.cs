/*
 * Turns the object toward the camera once at start, optionally with a random roll about its facing
 * axis.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour 
{
	public bool isRandomRot=false;

	public void Start()
	{
		transform.LookAt(MyCamera.getInstance().transform.position);

		if(isRandomRot)
		{
			Vector3 rot=transform.eulerAngles;
			rot.z=Common.Rnd(360);
			transform.eulerAngles=rot;
		}
	}
}
