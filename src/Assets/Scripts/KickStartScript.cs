using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class KickStartScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
        ScreensManager.Instance.Initialize();
	}
}
