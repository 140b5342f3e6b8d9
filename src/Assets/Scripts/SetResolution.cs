/*
 * At startup, sizes the main orthographic camera so its visible width is SCREEN_WIDTH / 100 world
 * units at any aspect ratio.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour {
	void Start () 
	{
		Debug.Log("Screen aspect ratio: " + Camera.main.aspect);
		Camera.main.orthographicSize = Constants.SCREEN_WIDTH / 200f / Camera.main.aspect; 
	}
}
