/*
 * Moving platform for the bird mini-game that eases its child sprite between two ends along one
 * axis. Each frame mCurrentTime is stepped up or down and passed to an easing call with span
 * mRange and duration mMovingTime. The result, shifted by half the range, becomes the platform's
 * local offset, so the path is centred on the elevator. On reaching an end the direction flips, or
 * with mMoveOnlyOnce the platform stops. Start snapshots the inspector values that Reset restores,
 * and EnableElevator snaps the platform to the clamped time before setting it active or idle.
 */
using UnityEngine;

public class BirdGameElevatorScript : MonoBehaviour {

    /// <summary>
    /// Has no initializer, so it starts as Down_or_Left and the first active frames count
    /// mCurrentTime down.
    /// </summary>
    private ElevatorMovingDirection mMovingDirection;
    public ElevatorDirectionEnum mDirection;
    /// <summary>
    /// Position along the easing curve in seconds; EnableElevator clamps it to the range 0 to
    /// mMovingTime before placing the platform.
    /// </summary>
    public float mCurrentTime;
    /// <summary>
    /// Copies taken in Start so Reset can restore the inspector setup.
    /// </summary>
    private float mInitialCurrentTime;
    public float mMovingTime = 2;
    public float mRange = 2;
    private float mMoveSpeed;
    private SpriteRenderer mElevatorPlatformSR;
    private GameObject mElevatorPlatform;

    public bool mBIsActive;
    public bool mBInitialActive;

    public bool mMoveOnlyOnce;
    public bool mInitialiMoveOnlyOnce;
    /// <summary>
    /// Set when a move-once elevator reaches an end; cleared by Reset.
    /// </summary>
    public bool mBalreadyMovedOnce = false;

    private enum ElevatorMovingDirection
    {
        Down_or_Left,
        Up_or_Right
    };
    public enum ElevatorDirectionEnum
    {
        Vertical,
        Horizontal
    };
    private bool mStartFunctionFinished = false;

	public BirdGameElevatorScript()
	{
	}

    void Start()
    {
        mElevatorPlatformSR = GetComponentInChildren<SpriteRenderer>();
        mElevatorPlatform = mElevatorPlatformSR.gameObject;
        mInitialCurrentTime = mCurrentTime;
        mBInitialActive = mBIsActive;
        mInitialiMoveOnlyOnce = mMoveOnlyOnce;
        // Places the platform at the inspector time and applies the inspector active flag.
        EnableElevator(mBIsActive);
        mStartFunctionFinished = true;
        if (mMoveOnlyOnce)
        {
            mElevatorPlatformSR.sprite = Resources.Load<Sprite>("elavtor_left");
        }
    }
	
    void Update()
    {
        if (mBIsActive)
        {
            if (mDirection == ElevatorDirectionEnum.Horizontal)
            {
                if (mMovingDirection == ElevatorMovingDirection.Up_or_Right)
                {
                    mCurrentTime += Time.deltaTime;
                    // Easing arguments are (time, start 0, span mRange, duration mMovingTime); a
                    // result past mRange marks the far end.
                    float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
                    if (position > mRange)
                    {
                        position = mRange;
                        // mCurrentTime is not reset, so the reverse branch counts down from where
                        // this one stopped.
                        mMovingDirection = ElevatorMovingDirection.Down_or_Left;
                        if (mMoveOnlyOnce)
                        {
                            mBIsActive = false;
                            mBalreadyMovedOnce = true;
                        }
                    }
                    // Centres the travel: with mRange 2, eased values 0 to 2 map to local x -1 to
                    // 1.
                    mElevatorPlatform.transform.localPosition = new Vector2(position - (mRange / 2), mElevatorPlatform.transform.localRotation.y);
                } else
                {
                    mCurrentTime -= Time.deltaTime;
                    float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
                    if (position < 0f)
                    {
                        position = 0f;
                        mMovingDirection = ElevatorMovingDirection.Up_or_Right;
                        if (mMoveOnlyOnce)
                        {
                            mBIsActive = false;
                            mBalreadyMovedOnce = true;
                        }
                    }
                    mElevatorPlatform.transform.localPosition = new Vector2(position - (mRange / 2), mElevatorPlatform.transform.localRotation.y);
                }
            } else
            {
                // Vertical case: same stepping and end handling as above, applied to local y.
                if (mMovingDirection == ElevatorMovingDirection.Up_or_Right)
                {
                    mCurrentTime += Time.deltaTime;
                    float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
                    if (position > mRange)
                    {
                        position = mRange;
                        mMovingDirection = ElevatorMovingDirection.Down_or_Left;
                        if (mMoveOnlyOnce)
                        {
                            mBIsActive = false;
                            mBalreadyMovedOnce = true;
                        }
                    }
                    mElevatorPlatform.transform.localPosition = new Vector2(mElevatorPlatform.transform.localRotation.x, position - (mRange / 2));
                }
                else
                {
                    mCurrentTime -= Time.deltaTime;
                    float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
                    if (position < 0f)
                    {
                        position = 0f;
                        mMovingDirection = ElevatorMovingDirection.Up_or_Right;
                        if (mMoveOnlyOnce)
                        {
                            mBIsActive = false;
                            mBalreadyMovedOnce = true;
                        }
                    }
                    mElevatorPlatform.transform.localPosition = new Vector2(mElevatorPlatform.transform.localRotation.x, position - (mRange / 2));
                }
            }
        }
    }

    public void Reset()
    {
        if (mStartFunctionFinished)
        {
            mCurrentTime = mInitialCurrentTime;
            mBIsActive = mBInitialActive;
            mMoveOnlyOnce = mInitialiMoveOnlyOnce;
            mBalreadyMovedOnce = false;
            EnableElevator(mBIsActive);
        }
    }

    public void EnableElevator(bool bEnabled)
    {
        // Clamp, e.g. with mMovingTime 2 a stored time of 3 becomes 2, so the snap uses an
        // in-range time.
        if (mCurrentTime < 0f)
        {
            mCurrentTime = 0f;
        } else if (mCurrentTime > mMovingTime)
        {
            mCurrentTime = mMovingTime;
        }
        if (mDirection == ElevatorDirectionEnum.Horizontal)
        {
            float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
            mElevatorPlatform.transform.localPosition = new Vector2(position - (mRange / 2), mElevatorPlatform.transform.localRotation.y);
        } else
        {
            float position = (float)Easing.CubicEaseInOut(mCurrentTime, 0, mRange, mMovingTime);
            mElevatorPlatform.transform.localPosition = new Vector2(mElevatorPlatform.transform.localRotation.x, position - (mRange / 2));
        }
        mMoveSpeed = (mRange * 2) / mMovingTime;
        // Only this flag changes with bEnabled; the platform is snapped either way.
        mBIsActive = bEnabled;
    }
}
