/*
 * Publishes the last MyCamera to awake through a static accessor.
 */
using UnityEngine;

public class MyCamera : MonoBehaviour {
	static MyCamera myCamera;

	public static MyCamera getInstance () {
		return myCamera;
	}

	void Awake () {
		myCamera = this;
	}
}
