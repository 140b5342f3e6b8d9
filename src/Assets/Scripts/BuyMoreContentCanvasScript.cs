/*
 * Shows a popup that sells chapter 2 or chapter 3, hides it at once and schedules ShowMe to bring
 * it back with a pop-in animation after half a second. When the pop-in ends, the blink and hand
 * animations loop on coroutines and the picture slides begin. The buy button starts a store
 * purchase and listens for success or failure events, and both results close the popup. When the
 * pop-out animation ends, DestroyMe either returns to the main menu or raises the unlock event for
 * the chapter, depending on the close action set before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class BuyMoreContentCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Slides are numbered 1 to this value, and OnChangeSlide wraps from the last one back to 1.
    /// </summary>
    private static int MAX_SLIDE_PIC_INDEX = 10;

    public enum ChapterTypeEnum
    {
        Chapter2,
        Chapter3
    }
    /// <summary>
    /// Public, so it is set per instance; every chapter test checks for Chapter2, and Start and
    /// UIOnBuyButtonPressed treat any other value as chapter 3.
    /// </summary>
    public ChapterTypeEnum mChapter;
    private enum CloseActionEnum
    {
        PaymentSuccess,
        GotoMainMenu
    }
    /// <summary>
    /// Read only in DestroyMe after the pop-out animation, so each path sets it before calling
    /// ClosePopup.
    /// </summary>
    private CloseActionEnum mCloseAction;

    /// <summary>
    /// Blocks repeated buy presses and the main menu button while a purchase is pending; either
    /// payment callback clears it.
    /// </summary>
    private bool mDuringPurchase;
    
    private Image mSlideImage;
    /// <summary>
    /// Starts at 1 because pic1 is loaded when the pop-in ends, so the first OnChangeSlide shows
    /// pic2.
    /// </summary>
    private int mCurrentSlideIndex = 1;
    private Animator mAnimator;
    private Coroutine mHandleBlinkCoroutine;
    private Coroutine mHandleClickCoroutine;

    /// <summary>
    /// Makes ClosePopup run its work once, even if it is reached twice.
    /// </summary>
    bool mIsClosing;
    // Use this for initialization
    void Start ()
    {
        GeneralUtilsScript.ReplaceLocalizedText("BuyContentText", LangScript.getString("BUY_MORE_CONTENT__TEXT"));
        if (mChapter == ChapterTypeEnum.Chapter2)
        {
            // The discount flag picks which store item's price is shown; UIOnBuyButtonPressed
            // makes the same choice, so the price shown matches the item bought.
            if (Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2)
            {
                GeneralUtilsScript.ReplaceLocalizedText("BuYButtonText", Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(Constants.IAP_GAME_PART_2_discount));
            }
            else
            {
                GeneralUtilsScript.ReplaceLocalizedText("BuYButtonText", Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(Constants.IAP_GAME_PART_2a));
            }
        }
        else
        {
            if (Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3)
            {
                GeneralUtilsScript.ReplaceLocalizedText("BuYButtonText", Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(Constants.IAP_GAME_PART_3_discount));
            }
            else
            {
                GeneralUtilsScript.ReplaceLocalizedText("BuYButtonText", Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(Constants.IAP_GAME_PART_3));
            }
                
                
        }

        GeneralUtilsScript.ReplaceLocalizedText("GoToMainMenuButtonText", LangScript.getString("BUY_MORE_CONTENT__MAIN_MENU"));

        mSlideImage = GameObject.Find("PicImage").GetComponent<Image>();
        mSlideImage.enabled = false;
        mAnimator = GetComponent<Animator>();

        // The popup stays hidden until ShowMe reactivates it 0.5 seconds later.
        gameObject.SetActive(false);
        Invoke("ShowMe", 0.5f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(name);
        // Kept so ClosePopup can report how long the popup was open, cut to whole seconds by the
        // cast to long.
        mPopupStartTime = Time.time;
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("BuyMoreContentCanvasPopInAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin, false);
    }

    private IEnumerator HandleBlink()
    {
        while (true)
        {
            // Each pass waits a random 2 to 4 seconds and then restarts the blink on animator
            // layer 1 from its start.
            float waitTime = Random.Range(2f, 4f);
            yield return new WaitForSeconds(waitTime);
            mAnimator.Play("BuyMoreContentCanvasBlinkAnimation", 1, 0);
        }
    }

    private IEnumerator HandleClick()
    {
        while (true)
        {
            float waitTime = Random.Range(3f, 4f);
            yield return new WaitForSeconds(waitTime);
            // Same loop for the hand animation on layer 2, with a 3 to 4 second wait.
            mAnimator.Play("BuyMoreContentCanvasHandMoveAnimation", 2, 0);
        }
    }

    private void ClosePopup()
    {
        if (!mIsClosing)
        {
            mIsClosing = true;
            // Both discount flags are cleared on every close, so later popups show and buy the
            // full-price items.
            Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2 = false;
            Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3 = false;
            StopCoroutine(mHandleBlinkCoroutine);
            StopCoroutine(mHandleClickCoroutine);
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout, false);
            mAnimator.SetTrigger("StopLightEffect");
            GetComponent<Animator>().Play("BuyMoreContentCanvasPopOutAnimation", 0, 0);
            Singleton<AnalyticsUtils>.Instance.SendScreenTiming(name, (long)(Time.time - mPopupStartTime));
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the routing below still runs.
    /// </summary>
    private void DestroyMe()
    {
        Destroy(gameObject);
        if (mCloseAction == CloseActionEnum.GotoMainMenu)
        {
            Singleton<ScreensManager>.Instance.GoToMainMenu();
        }
        else if (mCloseAction == CloseActionEnum.PaymentSuccess)
        {
            if (mChapter == ChapterTypeEnum.Chapter2)
            {
                Singleton<EventManagerScript>.Instance.TriggerEvent("event__ucPart2P", null);
            }
            else if (mChapter == ChapterTypeEnum.Chapter3)
            {
                Singleton<EventManagerScript>.Instance.TriggerEvent("event__ucPart3P", null);
            }
        }
    }

    public void UIOnBuyButtonPressed()
    {
        if (!mDuringPurchase)
        {
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
            mDuringPurchase = true;

            // Listeners are registered before MakePurchase, so a result raised during the call is
            // not missed.
            Singleton<ScreensManager>.Instance.ShowOnGoingAnimation();
            Singleton<EventManagerScript>.Instance.StartListening("event_paymentSuccess", OnPaymentSuccess);
            Singleton<EventManagerScript>.Instance.StartListening("event_paymentFailed", OnPaymentFailed);

            if (mChapter == ChapterTypeEnum.Chapter2)
            {
                if (Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2)
                {
                    Singleton<MyIAPManager>.Instance.MakePurchase(Constants.IAP_GAME_PART_2_discount);
                }
                else
                {
                    Singleton<MyIAPManager>.Instance.MakePurchase(Constants.IAP_GAME_PART_2a);
                }
            }
            else
            {
                if (Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3)
                {
                    Singleton<MyIAPManager>.Instance.MakePurchase(Constants.IAP_GAME_PART_3_discount);
                }
                else
                {
                    Singleton<MyIAPManager>.Instance.MakePurchase(Constants.IAP_GAME_PART_3);
                }
            }

            Singleton<AnalyticsUtils>.Instance.SendButtonClicked(name, AnalyticsUtils.BUTTON__BUY);
        }
    }

    public void OnPaymentSuccess(object obj)
    {
        // Removing both listeners stops a later payment event from reaching this popup again.
        mDuringPurchase = false;
        Singleton<ScreensManager>.Instance.HideOnGoingAnimation();
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentSuccess", OnPaymentSuccess);
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentFailed", OnPaymentFailed);
        mCloseAction = CloseActionEnum.PaymentSuccess;
        ClosePopup();
    }

    public void OnPaymentFailed(object obj)
    {
        mDuringPurchase = false;
        Singleton<ScreensManager>.Instance.HideOnGoingAnimation();
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentSuccess", OnPaymentSuccess);
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentFailed", OnPaymentFailed);
        // A failed payment closes the popup and goes to the main menu rather than leaving it open
        // for another try.
        mCloseAction = CloseActionEnum.GotoMainMenu;
        ClosePopup();
    }

    public void UIGoToMainMenu()
    {
        if (!mDuringPurchase)
        {
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
            Singleton<AnalyticsUtils>.Instance.SendButtonClicked(name, AnalyticsUtils.BUTTON__MAIN_MENU);
            mCloseAction = CloseActionEnum.GotoMainMenu;
            ClosePopup();
        }
    }
    
    public void OnPopoutAnimationFinished()
    {
        DestroyMe();
    }

    public void OnPopinAnimationFinished()
    {
        // The coroutine handles are kept so ClosePopup can stop them.
        mHandleBlinkCoroutine = StartCoroutine(HandleBlink());
        mHandleClickCoroutine = StartCoroutine(HandleClick());
        // The light animation runs on layer 3, apart from the blink and hand layers.
        mAnimator.Play("BuyMoreContentCanvasLightChangeAnimation", 3, 0);

        if (mChapter == ChapterTypeEnum.Chapter2)
        {
            mSlideImage.sprite = Resources.Load<Sprite>("buy_chapter_2_pic1");
        }
        else if (mChapter == ChapterTypeEnum.Chapter3)
        {
            mSlideImage.sprite = Resources.Load<Sprite>("buy_chapter_3_pic1");
        }
        // The image stays disabled until this point, so no empty slide shows during the pop-in.
        mSlideImage.enabled = true;
    }

    public void OnChangeSlide()
    {
        mCurrentSlideIndex++;
        // For example, index 10 becomes 11, which is above the limit, so it resets to 1 and pic1
        // is loaded again.
        if (mCurrentSlideIndex > MAX_SLIDE_PIC_INDEX)
        {
            mCurrentSlideIndex = 1;
        }
        if (mChapter == ChapterTypeEnum.Chapter2)
        {
            mSlideImage.sprite = Resources.Load<Sprite>("buy_chapter_2_pic" + mCurrentSlideIndex);
        }
        else if (mChapter == ChapterTypeEnum.Chapter3)
        {
            mSlideImage.sprite = Resources.Load<Sprite>("buy_chapter_3_pic" + mCurrentSlideIndex);
        }
    }
}
