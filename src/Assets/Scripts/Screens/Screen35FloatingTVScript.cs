/*
 * Drives a floating TV object: Start caches its Animator and the child sprites named FirstX and
 * SecondX, which the other methods need before they run; they then scrub the animation and swap
 * each X between the manager's black and white sprites.
 */
using UnityEngine;

public class Screen35FloatingTVScript : MonoBehaviour
{
	Animator mAniamtor;
	SpriteRenderer mFirstX;
	SpriteRenderer mSecondX;
	void Start()
	{
		mAniamtor = GetComponent<Animator>();
		SpriteRenderer[] allSprites = GetComponentsInChildren<SpriteRenderer>();
		for ( int i = 0 ; i < allSprites.Length ; i++ )
		{
			if ( allSprites[i].name == "FirstX" )
			{
				mFirstX = allSprites[i];
			}
			else if ( allSprites[i].name == "SecondX" )
			{
				mSecondX = allSprites[i];
			}
		}
	}

	public void SetMoveOffset( float moveOffset )
	{
		// moveOffset is a normalized time on layer 0, so 0.5 jumps to the clip's midpoint.
		mAniamtor.Play( "Screen35FloatingTVAnimation", 0, moveOffset );
	}

	public void SetFail( int failIndex )
	{
		// Indices other than 0 or 1 change nothing.
		if ( failIndex == 0 )
		{
			mFirstX.sprite = Screen35Manager.mTVGameXBlack;
		}
		else if ( failIndex == 1 )
		{
			mSecondX.sprite = Screen35Manager.mTVGameXBlack;
		}
	}

	public void SetGood( int failIndex )
	{
		if ( failIndex == 0 )
		{
			mFirstX.sprite = Screen35Manager.mTVGameXWhite;
		}
		else if ( failIndex == 1 )
		{
			mSecondX.sprite = Screen35Manager.mTVGameXWhite;
		}
	}

	public void ResetFail()
	{
		//Objects could've been destroyed
		if ( mFirstX != null )
		{
			// Both Xs are re-enabled before they are set to white, so this also undoes
			// SetXEnabled(false).
			SetXEnabled( true );
			mFirstX.sprite = Screen35Manager.mTVGameXWhite;
			mSecondX.sprite = Screen35Manager.mTVGameXWhite;
		}
	}

	public void SetXEnabled( bool bEnabled )
	{
		mFirstX.enabled = bEnabled;
		mSecondX.enabled = bEnabled;
	}
}
