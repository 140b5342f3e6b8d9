/*
 * Spring pad for the bird mini-game: a bird collision plays the GAF "spring_boing" sequence, a
 * sound and an "event_birdJumperBoing" event, and when that sequence stops the pad returns to
 * "spring_idle".
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class BirdGameJumper : MonoBehaviour {

    private GAFBakedMovieClip mJumperGAF;
    /// <summary>
    /// Blocks repeat boings; cleared by ReleaseBoing 0.2 s after a hit or when the boing sequence
    /// stops.
    /// </summary>
    private bool mSpringInBoing = false;
    private bool mStartFunctionFinished = false;
	public BirdGameJumper()
	{
	}

    void Start()
    {
        mJumperGAF = GetComponentInChildren<GAFBakedMovieClip>();
        // Subscribed once in Start; the handler looks up the stopped sequence's name by index to
        // tell a boing from other stops.
        mJumperGAF.on_stop_play += (IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "spring_boing")
            {
                mSpringInBoing = false;
                mJumperGAF.setSequence("spring_idle", false);
            }
        };
        mStartFunctionFinished = true;
    }

    public void Reset()
    {
        if (mStartFunctionFinished)
        {
            // Only the animation changes; mSpringInBoing keeps its value.
            mJumperGAF.setSequence("spring_idle", false);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        Debug.Log("---col1");
        if (coll.gameObject.tag == "bird_game_bird" && !mSpringInBoing)
        {
            Debug.Log("---col2");
			mSpringInBoing = true;
			Invoke("ReleaseBoing", 0.2f);
            if (mJumperGAF.currentSequence.name == "spring_boing")
            {
                mJumperGAF.setSequence("spring_idle", false);
            }
            mJumperGAF.setSequence("spring_boing", true);
            AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_jumper);
            EventManagerScript.Instance.TriggerEvent("event_birdJumperBoing", null);
        }
    }

	private void ReleaseBoing()
	{
		mSpringInBoing = false;
	}
}
