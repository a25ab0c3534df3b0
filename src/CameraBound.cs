/*
 * Hides its child mesh and parses its ID from the name after the eleventh character.
 */
using UnityEngine;

public class CameraBound : MonoBehaviour {

	public bool isCheckPoint;
	public int camBoundID;
	public float scrollSpeed=1;
	public float offsetZ=91.5f;

	// Use this for initialization
	void Start () {
		GetComponentInChildren<MeshRenderer>().enabled=false;
		camBoundID=int.Parse(name.Substring(11));
	}
}
