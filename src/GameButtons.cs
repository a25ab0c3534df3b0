/*
 * Reads the screen's width-to-height ratio once at start.
 */
using UnityEngine;

public class GameButtons : MonoBehaviour 
{
	private void Start()
	{
		float scrWH=(float)Screen.width/(float)Screen.height;
		if(scrWH<1.4)
		{
		}
	}
}
