/*
 * Update averages per-frame rates over each updateInterval into a text that OnGUI draws in red at
 * the top left.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{   
    float accum = 0; 
    int frames = 0;
    float timeleft;
    public float updateInterval = 0.5F;

    private string mFPSText = string.Empty;

    void Start()
    {       
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds timeScale/deltaTime; at timeScale 1, thirty frames of 1/60 s give accum
        // 1800, and 1800/30 = 60 FPS.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            mFPSText = string.Format("{0:F2} FPS", fps);          
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();
        // Integer math: at h = 1080 the strip is 21 pixels tall and the font 43.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 50;
        style.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);        

        GUI.Label(rect, mFPSText, style);
    }
}
