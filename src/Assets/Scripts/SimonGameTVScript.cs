/*
 * Drives the TV sprites of a Simon-style minigame. Start finds the child sprites by name, and the
 * public methods toggle them, change the noise alpha and play Animator states. A ShowSolution call
 * that arrives before Start is recorded and replayed at the end of Start.
 */
using UnityEngine;

public class SimonGameTVScript : MonoBehaviour
{
    private Animator mAnimator;
    private SpriteRenderer mWhitePlate;
    private SpriteRenderer mSolution;
    private SpriteRenderer mCircle;
    private SpriteRenderer mGameBK;
    private SpriteRenderer mNnoise;
    private bool mPendingShowSolution = false;

    // Use this for initialization
    void Start ()
    {
    	mAnimator = GetComponent<Animator>();

    	// Sprites are matched by exact GameObject name, and the solution sprite starts hidden.
    	var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    	for(int i=0; i<spriteRenderers.Length; i++)
    	{
    		if(spriteRenderers[i].name == "TVSimonGameWhite")
    		{
    			mWhitePlate = spriteRenderers[i];
    		}else if(spriteRenderers[i].name == "TVSimonGameSolution")
    		{
    			mSolution = spriteRenderers[i];
    			mSolution.enabled = false;
    		}else if(spriteRenderers[i].name == "TVSimonGameCircle")
    		{
    			mCircle = spriteRenderers[i];
    		}else if(spriteRenderers[i].name == "TVSimonGameBK")
    		{
    			mGameBK = spriteRenderers[i];
    		}else if(spriteRenderers[i].name == "TVNoise")
    		{
    			mNnoise = spriteRenderers[i];
    		}
    	}

    	// Replays a ShowSolution call that came in before the renderers were found.
    	if(mPendingShowSolution)
    	{
    		mPendingShowSolution = false;
    		ShowSolution();
    	}
    }

    public void MakePressEffect()
    {
    	mAnimator.Play("Screen36TVPressAnimation");
    }

    public void EnableCircle()
    {
    	mCircle.enabled = true;
    }

    public void EnableWhitePlate(bool bEnable)
    {
    	if(mWhitePlate != null)
    		mWhitePlate.enabled = bEnable;
    }

	/// <summary>
	/// Also activates this object, so the solution shows even if the TV was hidden.
	/// </summary>
	public void ShowSolution()
	{
		if(mSolution != null)
		{
			this.gameObject.SetActive(true);
			EnableWhitePlate(true);
    		mSolution.enabled = true;
		}else{
			mPendingShowSolution = true;
		}
	}

	public void ShowXAnimation()
	{
		mGameBK.enabled = false;
		mCircle.enabled = false;
		// Restarts this state on Animator layer 1 from normalized time 0. AfterXAnimation restores
		// the background and circle hidden here.
		mAnimator.Play("Screen36SimonXAnimation", 1, 0f);
	}

	public void AfterXAnimation()
	{
		mGameBK.enabled = true;
		mCircle.enabled = true;
	}

	/// <summary>
	/// Full-strength noise hides the game, and ShowNoiseRegular drops it back to 0.23 alpha.
	/// </summary>
	public void ShowNoiseLoud()
	{
		mNnoise.color = new Color(1, 1, 1, 1f);
		mCircle.enabled = false;
	}

	public void ShowNoiseRegular()
	{
		mNnoise.color = new Color(1, 1, 1, 0.23f);
	}

	public void WinEffect()
	{
		mNnoise.color = new Color(1, 1, 1, 1f);
		mCircle.enabled = false;
		mWhitePlate.color = new Color(1, 1, 1, 0.6f);
	}

}
