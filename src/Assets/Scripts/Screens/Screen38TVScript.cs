/*
 * Controls one TV-style sprite group. Start takes the object's own SpriteRenderer as the
 * background and finds the child renderers named "TVImage", "TVSolotion" and "TVNoise", hiding the
 * solution renderer. The public methods then change the image sprite, show or hide the whole
 * object, reveal the solution in place of the image, pick a background sprite from
 * Screen38Manager, dim the image, or toggle the background and noise together. All of them use
 * fields set in Start, so Start must run first.
 */
using UnityEngine;

public class Screen38TVScript : MonoBehaviour
{
   
    /// <summary>
    /// Multiplies the image colour to 40% in each channel when the icon is shown as disabled.
    /// </summary>
    static Color COLOR_FADE = new Color(0.4f, 0.4f, 0.4f);

    SpriteRenderer mBackgroundPic;
    SpriteRenderer mTVPic;
    SpriteRenderer mSolution;
    SpriteRenderer mNoise;

    // Use this for initialization
    void Start ()
    {
        mBackgroundPic = GetComponent<SpriteRenderer>();

        // GetComponentsInChildren also returns the object's own renderer, so the background can
        // appear here too; it is skipped only because its name matches none of the three.
        SpriteRenderer[] childs = GetComponentsInChildren<SpriteRenderer>();
        for(int i=0;i<childs.Length; ++i)
        {
            if ((childs[i]).name == "TVImage")
                mTVPic = childs[i];
            else if ((childs[i]).name == "TVSolotion")
            {
                mSolution = childs[i];
                mSolution.enabled = false;
            }
            else if ((childs[i]).name == "TVNoise")
                mNoise = childs[i];
        }
    }

    public void SetPicSprite(Sprite sprite, bool showNoise = true)
    {
        mTVPic.sprite = sprite;
    }

    public void OpenTV()
    {
        gameObject.SetActive(true);
    }
    public void CloseTV()
    {
        gameObject.SetActive(false);
    }
    public void ShowSolution()
    {
        // The image renderer is hidden and the solution renderer shown, so the solution replaces
        // the picture rather than covering it.
        mTVPic.enabled = false;
        gameObject.SetActive(true);
        mSolution.enabled = true;
    }
    public void SetSelectedBackground(bool bSelected)
    {
        mBackgroundPic.sprite = bSelected ? Screen38Manager.mTVBKWhite : Screen38Manager.mTVBKBlack;
    }
    public void SetIconColorEnabled(bool bEnabled)
    {
        mTVPic.color = bEnabled ? Color.white : COLOR_FADE;
    }

    public void SetBackgroundAndNoiseEnabled(bool bEnabled)
    {
        mBackgroundPic.enabled = bEnabled;
        mNoise.enabled = bEnabled;
    }
}
