/*
 * Drives the shared behaviour of each game screen: start-up registration with ScreensManager,
 * click handling on UI images, timed arrow hints, the binocular hint overlay and a periodic
 * hint-blink notice. A subclass calls StartCommon from its Start; after a short wait the screen
 * deactivates itself and subscribes ScreensManager to on_screen_finish. StartScreen then runs the
 * subclass's OnStartScreen and, unless DoNotShowHints is set, the blink coroutine. Clicks reach
 * ActionCallback through triggers added by HandleMarksOnUI, and mBHintShowTime is counted down in
 * Update to remove binocular hints.
 */
using com.ootii.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenBaseScript : MonoBehaviour
{
    /// <summary>
    /// Stays -1 unless a subclass sets it; passed to ScreensManager.ScreenInitFinished to identify
    /// this screen.
    /// </summary>
    protected int mScreenIndex = -1;
    public event Action<bool, int, bool> on_screen_finish;
    private int mScreenUserClicks;
    private string mCurrentStateName = "None";
    private HintDataVO mActiveHint;
    protected bool mBOnGoingAnimation = false;
    private HintArrowScript mHintRegularArrowScript;
    private HintArrowScript mHintRoundedArrowScript;
    protected System.Collections.ArrayList hintsData;
    protected IList<GameObject> mAllUIElements = new List<GameObject>();
    private IList<BHintsBase> mBHintImages = new List<BHintsBase>();
    protected GameObject mBackgroundImage;
    protected bool DoNotShowHints;
    private Coroutine mHintBlinkingCoroutine;

    /// <summary>
    /// Pending request in seconds for an earlier blink; 0 means none, and HandleHintBlinking resets
    /// it to 0 once consumed.
    /// </summary>
    private float mShowHintsBlinkTimeTrigger;

    /// <summary>
    /// Seconds left before the binocular hints are removed; a value above 0 means they are on
    /// screen.
    /// </summary>
    private float mBHintShowTime = 0f;

    protected virtual void Update()
    {
        // When the countdown crosses zero, the hints fade out (not immediately) and the binocular
        // button is re-evaluated against the visible UI elements.
        if (mBHintShowTime > 0)
        {
            mBHintShowTime -= Time.deltaTime;
            if(mBHintShowTime <= 0)
            {
                ShoutDownBHints(false);
                CheckBHintActivation();
            }
        }
    }

    protected void SendScreenFinishedEvent(bool saveGame = true, int nextScreen = -1, bool keepBackgroundMusic = false)
    {
        // Click analytics are sent only when a listener is attached, which
        // WaitUntilAllGAFAreInitialized provides.
        if (on_screen_finish != null)
        {  
            on_screen_finish(saveGame, nextScreen, keepBackgroundMusic);
            Singleton<AnalyticsUtils>.Instance.SendScreenClicks(gameObject.name, mScreenUserClicks);
        }
    }

    public virtual void OnStartScreen()
    {
    }

    public void StartScreen()
    {
        // Both hint buttons are shown or hidden together, before OnStartScreen runs, so a subclass
        // may still change them there.
        Singleton<ScreensManager>.Instance.ShowHintButtons(!DoNotShowHints, !DoNotShowHints);

        OnStartScreen();

        if (!DoNotShowHints)
        {
            mHintBlinkingCoroutine = StartCoroutine(HandleHintBlinking());
        }
    }

    public virtual void OnPrepareToCloseScreen()
    {
        if (mHintBlinkingCoroutine != null)
        {
            StopCoroutine(mHintBlinkingCoroutine);
        }
    }

    protected virtual void StartCommon()
    {
        // Subclasses call this from Start; registration with ScreensManager happens 0.1 s later,
        // not in this frame.
        StartCoroutine(WaitUntilAllGAFAreInitialized());
    }

    IEnumerator WaitUntilAllGAFAreInitialized()
    {
        yield return new WaitForSeconds(0.1f);

        // The screen is hidden before ScreensManager is told it is ready, so it stays invisible
        // until shown again.
        gameObject.SetActive(false);

        on_screen_finish += Singleton<ScreensManager>.Instance.OnScreenFinished;
        Singleton<ScreensManager>.Instance.ScreenInitFinished(mScreenIndex, gameObject);
    }

    public void InitBaseScript()
    {
        // Arrows are looked up by name anywhere in the scene; if one is missing its field stays
        // null.
        GameObject HintRegularArrowObject = GameObject.Find("HintArrowRegular");
        if (HintRegularArrowObject != null)
        {
            mHintRegularArrowScript = HintRegularArrowObject.GetComponentInChildren<HintArrowScript>();
        }

        GameObject HintRoundedArrowObject = GameObject.Find("HintArrowRounded");
        if (HintRoundedArrowObject != null)
        {
            mHintRoundedArrowScript = HintRoundedArrowObject.GetComponentInChildren<HintArrowScript>();
        }

        // Only the first direct child named "Canvas" is scanned, and only its direct children.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i).name == "Canvas")
            {
                Transform child_1 = gameObject.transform.GetChild(i);

                for (int j = 0; j < child_1.childCount; j++)
                {
                    if (child_1.GetChild(j).gameObject.name == "BackgroundImage")
                    {
                        mBackgroundImage = child_1.GetChild(j).gameObject;
                    }
                    else if (child_1.GetChild(j).gameObject.name.Substring(0, 2).Equals("UI"))
                    {
                        mAllUIElements.Add(child_1.GetChild(j).gameObject);
                        child_1.GetChild(j).gameObject.GetComponent<Image>().color = new Color(1, 1, 1, AppConfigurationScript.SHOW_UI_MARKS ? AppConfigurationScript.UI_MARKS_ALPHA : 0);
                    }
                }
                break;
            }
        }
    }

    protected void TurnOffAllMarks()
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i).name == "Canvas")
            {
                Transform child_1 = gameObject.transform.GetChild(i);

                for (int j = 0; j < child_1.childCount; j++)
                {
                    // Everything except children prefixed "DT" is deactivated, including
                    // BackgroundImage, which is why HideOnGoingAnimation reactivates it.
                    if (!child_1.GetChild(j).gameObject.name.Substring(0, 2).Equals("DT"))
                    {
                        child_1.GetChild(j).gameObject.SetActive(false);
                    }
                }
                break;
            }
        }
    }

    protected void HandleMarksOnUI()
    {
        // Only active Images are found; each call adds another trigger per image, so calling it
        // twice makes ActionCallback run twice per click.
        Image[] ListOfImages = gameObject.GetComponentsInChildren<Image>();

        for (int i = 0; i < ListOfImages.Length; i++)
        {
            EventTrigger trigger = ListOfImages[i].gameObject.AddComponent<EventTrigger>();
            var pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerClick;
            pointerDown.callback.AddListener((call) => { ActionCallback(call); });
            trigger.triggers.Add(pointerDown);
        }
    }

    public void ActionCallback(UnityEngine.EventSystems.BaseEventData call)
    {
        UnityEngine.EventSystems.PointerEventData data = call as UnityEngine.EventSystems.PointerEventData;

        Debug.Log("UI Click: " + data.pointerPress.gameObject.name);

        // Every click is counted, including clicks on the background; the total is reported by
        // SendScreenFinishedEvent.
        mScreenUserClicks++;

        if (data.pointerPress.gameObject.name.Equals("BackgroundImage"))
        {
            Debug.Log("Bad UI click");
            Singleton<ScreensManager>.Instance.ShowBadUIClick(data.position);
        }
        else
        {
            // A real UI press removes any binocular hints immediately before the subclass handles
            // the press.
            if(mBHintShowTime > 0)
            {
                ShoutDownBHints(true);
            }

            OnUIPress(data.pointerPress.gameObject);
            Singleton<ScreensManager>.Instance.ShowGoodIClick(data.position);
        }
    }

    public virtual void OnUIPress(GameObject UIObject)
    { 
    }

    protected void HintManagerCheckState(string stateName)
    {
        // A subclass calls this on each change of its own state so that a hint tied to the new
        // state name can start waiting.
        mCurrentStateName = stateName;

        CheckHintActivation();
    }

    protected void CheckHintActivation()
    {
        // Both arrows are hidden because the active hint may be of either type.
        if ((mActiveHint != null) && (mActiveHint.state == HintDataVO.STATE.Active))
        {
            Debug.Log("Disabling hint");
            mHintRegularArrowScript.HideHint();
            mHintRoundedArrowScript.HideHint();
        }

        mActiveHint = null;

        StopCoroutine(HintsMonitor());

        if (hintsData != null)
        {
            int hintsDataCount = hintsData.Count;

            if (hintsDataCount > 0)
            {
                // Takes the first hint for the current state still in NoActive; hints already
                // moved past NoActive are not picked again here, and if none matches, mActiveHint
                // stays null.
                for (int i = 0; i < hintsDataCount; i++)
                {
                    HintDataVO hintData = hintsData[i] as HintDataVO;

                    if (hintData.state == HintDataVO.STATE.NoActive && hintData.screenState == mCurrentStateName)
                    {
                        hintData.timeCounter = Time.time;
                        Debug.Log("Hint is waiting for activation. Screen state: " + mCurrentStateName + " currentTime: " + hintData.timeCounter + ", for object: " + hintData.obj);
                        hintData.state = HintDataVO.STATE.WaitingForActivation;
                        mActiveHint = hintData;
                        StartCoroutine(HintsMonitor());
                        break;
                    }
                }
            }
        }
    }

    IEnumerator HintsMonitor()
    {
        Debug.Log("Starting hint monitor");
        // Polls every 0.3 s while a hint is set. For example, with timeCounter 10 and enableTime 5
        // the arrow appears at the first poll after Time.time passes 15. The loop ends once
        // CheckHintActivation clears mActiveHint.
        while (mActiveHint != null)
        {
            yield return new WaitForSeconds(0.3f);

            if ((mActiveHint != null) && (mActiveHint.state == HintDataVO.STATE.WaitingForActivation) && (Time.time - mActiveHint.timeCounter > mActiveHint.enableTime))
            {
                mActiveHint.state = HintDataVO.STATE.Active;

                OnTipActivate(mActiveHint.obj);
            }
        }
        Debug.Log("Stop hint monitor");
    }

    void OnTipActivate(GameObject obj)
    {
        Debug.Log("Tip activated");
        // The arrow's parent is moved to the target RectTransform's screen position converted to
        // world space, then shifted by the hint's offsets and rotated about z by its angle; obj
        // must carry a RectTransform.
        if (mActiveHint.type == HintDataVO.TYPE.Regular)
        {
            mHintRegularArrowScript.transform.parent.transform.position = Camera.main.ScreenToWorldPoint(((RectTransform)obj.transform).position);
            mHintRegularArrowScript.transform.parent.transform.position = new Vector2(mHintRegularArrowScript.transform.parent.transform.position.x + mActiveHint.xOffset, mHintRegularArrowScript.transform.parent.transform.position.y + mActiveHint.yOffset);

            mHintRegularArrowScript.transform.parent.transform.eulerAngles = new Vector3(0, 0, mActiveHint.angle);
            mHintRegularArrowScript.ShowHint(0, mActiveHint.type);
        }
        else if (mActiveHint.type == HintDataVO.TYPE.Rounded)
        {
            mHintRoundedArrowScript.transform.parent.transform.position = Camera.main.ScreenToWorldPoint(((RectTransform)obj.transform).position);
            mHintRoundedArrowScript.transform.parent.transform.position = new Vector2(mHintRoundedArrowScript.transform.parent.transform.position.x + mActiveHint.xOffset, mHintRoundedArrowScript.transform.parent.transform.position.y + mActiveHint.yOffset);

            mHintRoundedArrowScript.transform.parent.transform.eulerAngles = new Vector3(0, 0, mActiveHint.angle);
            mHintRoundedArrowScript.ShowHint(0, mActiveHint.type);
        }
    }

    protected void ShowONGoingAnimation()
    {
        // A second call while the animation flag is set only logs a warning and changes nothing.
        if (!mBOnGoingAnimation)
        {
            TurnOffAllMarks();

            mBOnGoingAnimation = true;

            SetPicHintActive(false);
            SetBinocularHintActive(false);
        }
        else
        {
            Debug.LogWarning("On going animation already showed");
        }
    }

    protected bool IsOnGoingAnimation()
    {
        return mBOnGoingAnimation;
    }

    protected void HideOnGoingAnimation()
    {
        // Restores the background that TurnOffAllMarks deactivated, then re-evaluates both hint
        // buttons now that the animation flag is clear.
        mBackgroundImage.SetActive(true);

        if (mBOnGoingAnimation)
        {
            mBOnGoingAnimation = false;
        }

        CheckPicHintActivation();
        CheckBHintActivation();
    }

    protected void SendGameFlowEventWithCheck(int eventId, long param = 0)
    {
        // Analytics are sent and the game saved only when MarkFlowWithCheck returns true for this
        // screen index and event id.
        if (Singleton<GameManager>.Instance.playerData.MarkFlowWithCheck(Singleton<ScreensManager>.Instance.currentScreen, eventId))
        {
            Debug.Log("First time with this flow (screen index: " + Singleton<ScreensManager>.Instance.currentScreen + ", eventId: " + eventId + ")");
            Singleton<AnalyticsUtils>.Instance.SendGameFlow(gameObject.name, eventId, param);

            Singleton<GameManager>.Instance.SaveData();
        }
    }

    protected void CheckPicHintActivation()
    {
        // No change is made while hints are disabled or an animation is running; with the base
        // GetPicHintIndex returning 0 the picture hint button stays hidden.
        if (!DoNotShowHints && !mBOnGoingAnimation)
        {
            if (GetPicHintIndex(false) != 0)
            {
                SetPicHintActive(true);
            }
            else
            {
                SetPicHintActive(false);
            }
        }
    }

    /// <summary>
    /// A nonzero return enables the picture hint button; 0 means no picture hint is available.
    /// </summary>
    public virtual int GetPicHintIndex(bool activate)
    {
        return 0;
    }

    public virtual void HandleSelfPicHint(int picHintIndex)
    {
    }

    protected void SetPicHintActive(bool isActive)
    {
        Singleton<ScreensManager>.Instance.SetPicHintActive(isActive);
    }

    public void ShowBinocularHint()
    {
        if (mAllUIElements.Count > 0)
        {
            // Counts the hints created so each appears 0.2 s after the previous one, e.g. the
            // third at 0.4 s.
            int showTimeIndex = 0;
            for (int i = 0; i < mAllUIElements.Count; i++)
            {
                if (mAllUIElements[i].activeSelf)
                {
                    GameObject hintObject = null;
                    int rotationTypeIndex = 0;

                    // Characters 2 to 4 of the name select the hint, so names need at least five
                    // characters: "_ns" skips the element, "_A" plus R, U, L or D gives an arrow
                    // with rotation index 0 to 3 (another letter keeps 0), anything else gives a
                    // circle.
                    string uiType = mAllUIElements[i].name.Substring(2, 3);
                    if (uiType[0].Equals('_'))
                    {
                        if (uiType[1].Equals('n'))
                        {
                            if (uiType[2].Equals('s'))
                            {
                                continue;
                            }
                        }
                    }

                    if (uiType[0].Equals('_') && uiType[1].Equals('A'))
                    {
                        hintObject = Instantiate(Resources.Load("BHints/BHintArrow", typeof(GameObject)), mAllUIElements[i].transform, false) as GameObject;

                        switch (uiType[2])
                        {
                            case 'R':
                            {
                                    rotationTypeIndex = 0;
                                    break;
                            }
                            case 'U':
                            {
                                    rotationTypeIndex = 1;
                                    break;
                            }
                            case 'L':
                            {
                                    rotationTypeIndex = 2;
                                    break;
                            }

                            case 'D':
                            {
                                    rotationTypeIndex = 3;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        hintObject = Instantiate(Resources.Load("BHints/BHintCircle", typeof(GameObject)), mAllUIElements[i].transform, false) as GameObject;
                    }

                    BHintsBase hintBase = hintObject.GetComponent<BHintsBase>();

                    mBHintImages.Add(hintBase);

                    hintBase.ShowHintCircle(showTimeIndex * 0.2f, rotationTypeIndex);

                    showTimeIndex++;
                }
            }

            Debug.Log("Start B Hint show time");
            // The countdown is started and the binocular button hidden even when no hint was
            // created; analytics fire only if at least one was.
            mBHintShowTime = AppConfigurationScript.BINOCULAR_HINT_SHOW_TIME;

            SetBinocularHintActive(false);

            
            if(showTimeIndex > 0)
            {
                Singleton<AnalyticsUtils>.Instance.SendBHIntActivated(gameObject.name);
            }
        }
    }

    protected void CheckBHintActivation()
    {
        if (!DoNotShowHints)
        {
            bool isHintVisible = false;

            // The binocular button is shown when at least one collected UI element is active in
            // the hierarchy.
            for (int i = 0; i < mAllUIElements.Count; i++)
            {
                if (mAllUIElements[i].activeInHierarchy)
                {
                    isHintVisible = true;
                    break;
                }
            }

            if (isHintVisible)
            {
                SetBinocularHintActive(true);
            }
            else
            {
                SetBinocularHintActive(false);
            }
        }
    }

    protected void SetBinocularHintActive(bool isActive)
    {
        Singleton<ScreensManager>.Instance.SetBinocularHintActive(isActive);
    }

    void ShoutDownBHints(bool bImmediatly)
    {
        Debug.Log("B Hint show over");
        // Zeroing the timer first stops Update from triggering this a second time.
        mBHintShowTime = 0;

        for (int i = 0; i < mBHintImages.Count; i++)
        {
            mBHintImages[i].HideAndDestroyHint(bImmediatly);
            mBHintImages[i] = null;
        }
        mBHintImages.Clear();
    }

    protected void ShowHintsBlinkIn(float showTime)
    {
        mShowHintsBlinkTimeTrigger = showTime;
    }

    /// <summary>
    /// Waits in 5 s chunks so a request from ShowHintsBlinkIn can cut the wait short. If the blink
    /// period were 30 s there would be 6 chunks; a 12 s request gives deltaChunks 2, chunkIndex
    /// becomes 6 - 2 - 1 = 3, then 4 after the increment, leaving two more 5 s waits, so the blink
    /// comes 10 s later.
    /// </summary>
    IEnumerator HandleHintBlinking()
    {
        float chunkTime = 5;
        int numberOfChunks = (int)(AppConfigurationScript.HINTS_NOTICE_BLINK_TIME_SEC / chunkTime);

        while (true)
        {
            int chunkIndex = 0;
            while (chunkIndex < numberOfChunks)
            {
                yield return new WaitForSeconds(chunkTime);

                if (mShowHintsBlinkTimeTrigger > 0)
                {
                    // Requests longer than the full period are capped to it.
                    if (mShowHintsBlinkTimeTrigger > AppConfigurationScript.HINTS_NOTICE_BLINK_TIME_SEC)
                    {
                        mShowHintsBlinkTimeTrigger = AppConfigurationScript.HINTS_NOTICE_BLINK_TIME_SEC;
                    }

                    int deltaChunks = (int)(mShowHintsBlinkTimeTrigger / chunkTime);
                    chunkIndex = numberOfChunks - deltaChunks - 1;

                    Debug.Log("Forced to show in hints blink in " + deltaChunks + " chunks of " + chunkTime + " seconds");
                    mShowHintsBlinkTimeTrigger = 0;
                }

                ++chunkIndex;
            }

            Singleton<ScreensManager>.Instance.BlinkHints();
        }
    }
}
