/*
 * Marks the GameObject carrying this component in Awake so that it survives scene loads.
 */
using UnityEngine;

public class DontDestroyScript : MonoBehaviour {
	void Awake () 
	{
		DontDestroyOnLoad (gameObject);
	}
}
