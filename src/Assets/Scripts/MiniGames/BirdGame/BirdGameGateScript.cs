/*
 * Two-leaf gate for the bird mini-game: an upper and a lower child slide apart to open and back
 * together to close, mirrored about the gate's centre. OpenGate and CloseGate set a state and load
 * mGateMoveTime with the seconds still to travel. Update counts that down, easing the leaves
 * between the closed and open heights chosen by mBigGate. Reversing mid-move converts the
 * remaining time so the leaves carry on from where they are. Reset snaps them closed and does
 * nothing before Start has found both children.
 */
using UnityEngine;

public class BirdGameGateScript : MonoBehaviour {

    private enum GateStateEnum
    {
        Open,
        Close,
        Opening,
        Closing
    };

    private const float GATE_CLOSE_Y_REGULAR = 0.45f;
    private const float GATE_CLOSE_Y_BIG = 0.65f;
    private const float GATE_OPEN_Y_REGULAR = 1f;
    private const float GATE_OPEN_Y_BIG = 1.35f;
    private const float GATE_MOVE_TIME = 1f;

    private int gateId;
    private bool mStartFunctionFinished = false;
    /// <summary>
    /// Seconds of travel left; Update does nothing while it is zero.
    /// </summary>
    private float mGateMoveTime = 0f;

    private BirdGameGateScript.GateStateEnum mGateState = BirdGameGateScript.GateStateEnum.Close;

    public bool mBigGate = false;

    private GameObject mGateUp;
    private GameObject mGateDown;

	public BirdGameGateScript()
	{
	}

    void Start()
    {
        SpriteRenderer[] childSRs = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < childSRs.Length; i++)
        {
            if (childSRs[i].name == "GateUp")
            {
                mGateUp = childSRs[i].gameObject;
            }
            else if (childSRs[i].name == "GateDown")
            {
                mGateDown = childSRs[i].gameObject;
            }
        }
        mStartFunctionFinished = true;
	}

    void Update()
    {
        if (mGateMoveTime > 0f)
        {
            mGateMoveTime -= Time.deltaTime;
            // Captured before the end check, so the final frame still eases with the moving state
            // and lands on the end height.
            BirdGameGateScript.GateStateEnum currGateState = mGateState;
            if (mGateMoveTime < 0f)
            {
                mGateMoveTime = 0f;
                if (mGateState == GateStateEnum.Opening)
                {
                    mGateState = GateStateEnum.Open;
                } else
                {
                    mGateState = GateStateEnum.Close;
                }
            }
            float position;
            if (currGateState == GateStateEnum.Opening)
            {
                // Opening eases by elapsed time, 1 minus remaining, from the closed height towards
                // the open one, e.g. 0.45 to 1 for a regular gate.
                position = (float)Easing.CubicEaseOut(GATE_MOVE_TIME - mGateMoveTime,
                     mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR,
                     (mBigGate ? GATE_OPEN_Y_BIG : GATE_OPEN_Y_REGULAR) - (mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR),
                     GATE_MOVE_TIME);
            }
            else
            {
                // Closing passes the remaining time, so as it falls to 0 the leaf returns to the
                // closed height.
                position = (float)Easing.CubicEaseOut(mGateMoveTime,
                     mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR,
                     (mBigGate ? GATE_OPEN_Y_BIG : GATE_OPEN_Y_REGULAR) - (mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR),
                     GATE_MOVE_TIME);
            }
            Debug.Log("Time: " + (GATE_MOVE_TIME - mGateMoveTime) + ", value: " + position);
            mGateUp.transform.localPosition = new Vector2(mGateUp.transform.localPosition.x, position);
            // The lower leaf mirrors the upper one below the centre.
            mGateDown.transform.localPosition = new Vector2(mGateUp.transform.localPosition.x, -position);
        }
    }

    public void Reset()
    {
        if (mStartFunctionFinished)
        {
            mGateState = BirdGameGateScript.GateStateEnum.Close;
            mGateUp.transform.localPosition = new Vector2(0, mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR);
            mGateDown.transform.localPosition = new Vector2(0, -(mBigGate ? GATE_CLOSE_Y_BIG : GATE_CLOSE_Y_REGULAR));
        }
    }

    public void OpenGate()
    {
        if (mGateState == GateStateEnum.Close || mGateState == GateStateEnum.Closing)
        {
            if (mGateState == GateStateEnum.Close)
            {
                mGateMoveTime = GATE_MOVE_TIME;
            } else
            {
                // Converts remaining closing time to remaining opening time: a gate closing with
                // 0.3 s left sits at eased time 0.3, and opening then starts with 0.7 s left,
                // elapsed 0.3, at the same height.
                mGateMoveTime = GATE_MOVE_TIME - mGateMoveTime;
            }
            AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_gate_open);
            mGateState = GateStateEnum.Opening;
        }
    }

    public void CloseGate(bool showCloseEffect)
    {
        if (mGateState == GateStateEnum.Open || mGateState == GateStateEnum.Opening)
        {
            if (mGateState == GateStateEnum.Open)
            {
                mGateMoveTime = GATE_MOVE_TIME;
            } else
            {
                mGateMoveTime = GATE_MOVE_TIME - mGateMoveTime;
            }
            AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_gate_open);
            mGateState = GateStateEnum.Closing;
        }  else if (showCloseEffect)
        {
            // Already closed: starts a short close from 0.3 s, so the leaves jump to the eased
            // height at 0.3 and slide shut.
            mGateMoveTime = GATE_MOVE_TIME * 0.3f;
            AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_gate_open);
            mGateState = GateStateEnum.Closing;
        }
    }
}
