/*
 * Pressure button for the bird mini-game. The first bird hit after a reset reports its buttonId
 * through the event manager, plays a press sound and lowers the child circle. Further hits are
 * ignored until Reset raises the circle again, and Reset does nothing before Start has found the
 * circle.
 */
using UnityEngine;

public class BirdGameButtonScript : MonoBehaviour {

    private const float BUTTON_UP_Y_POSITION = .1f;
    private const float BUTTON_DOWN_Y_POSITION = .04f;

    /// <summary>
    /// Latch that blocks repeat reports; cleared only by Reset.
    /// </summary>
    private bool isEnabled = false;
    public int buttonId;

    private GameObject mButtonCircle;
    private bool mStartFunctionFinished = false;

	public BirdGameButtonScript()
	{
	}

    void Start()
    {
        SpriteRenderer[] childSRs = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0;i < childSRs.Length; i ++)
        {
            if (childSRs[i].name == "ButtonCircle")
            {
                mButtonCircle = childSRs[i].gameObject;
            }
        }
        mStartFunctionFinished = true;
    }

    public void Reset()
    {
        if (mStartFunctionFinished)
        {
            isEnabled = false;
            mButtonCircle.transform.localPosition = new Vector2(mButtonCircle.transform.localPosition.x, BUTTON_UP_Y_POSITION);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        // Same check as OnCollisionEnter2D, so either collider setup presses the button once per
        // reset.
        if (other.gameObject.tag == "bird_game_bird" && !isEnabled)
        {
            isEnabled = true;
            EventManagerScript.Instance.TriggerEvent("event_birdGameButtonCollision", buttonId);
            ButtonPress();
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {

        if (other.gameObject.tag == "bird_game_bird" && !isEnabled)
        {
            isEnabled = true;
            EventManagerScript.Instance.TriggerEvent("event_birdGameButtonCollision", buttonId);
            ButtonPress();
        }
    }

    void ButtonPress()
    {
        AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_press);
        // Lowers the circle from 0.1 to 0.04 in local y, keeping x.
        mButtonCircle.transform.localPosition = new Vector2(mButtonCircle.transform.localPosition.x, BUTTON_DOWN_Y_POSITION);
    }

}
