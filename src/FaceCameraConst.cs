/*
 * Keeps the object turned toward the camera every LateUpdate, with either the default up vector or
 * its own current up.
 */
using UnityEngine;

public class FaceCameraConst : MonoBehaviour
{
	public bool isLongCol=false;
	public bool isStraight=false;
	int frame=0;

	void Start() 
	{
		if(isStraight)
			transform.LookAt(MyCamera.getInstance().transform.position);
		else
			transform.LookAt(MyCamera.getInstance().transform.position,transform.up);
	}

	void LateUpdate()
	{
		frame++;
		// On the second frame only, long columns get their depth scale stretched to 200.
		if(frame==2)
		{
			if(isLongCol==true)
			{
				Vector3 scale=transform.localScale;
				scale.z=200;
				transform.localScale=scale;
			}
		}

		if(isStraight)
			transform.LookAt(MyCamera.getInstance().transform.position);
		else
			transform.LookAt(MyCamera.getInstance().transform.position,transform.up);
	}
}
