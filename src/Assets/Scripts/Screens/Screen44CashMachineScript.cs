/*
 * Runs a pop-up cash machine. ShowPopup spawns its canvas, and Start scales the container in and
 * then reveals the keypad. Four digit presses fill the code, and ShowCodeResult either switches to
 * the amount buttons or clears the code for another try. Picking an amount, or calling OnClose
 * directly, scales the container out, destroys it and raises "event_cacheMachineClosed" with the
 * chosen amount, which stays None if nothing was picked.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Screen44CashMachineScript : MonoBehaviour
{
    /// <summary>
    /// A zero-based amount button index plus one maps onto these values: button 0 gives Money50 and
    /// button 3 gives Money400.
    /// </summary>
    public enum CashMashineResultEnum
    {
        None = 0,
        Money50 = 1,
        Money100 = 2,
        Money200 = 3,
        Money400 = 4
    }

    CashMashineResultEnum mCashMachineResult;
    RectTransform mCashMashineContainerRT;

    GameObject mCodeScreen;
    GameObject mMoneyScreen;
    GameObject mCodeButtons;
    GameObject mMoneySelectionButtons;

    Text mCodeText;

    public string mModuleNameForAnalytics;

    private void Start()
    {
        // Objects are looked up by name across the loaded scene, so these names must be unique for
        // the popup to bind to its own parts. The code buttons stay hidden until the pop-in tween
        // completes.
        mCodeScreen = GameObject.Find("CodeScreen");
        mMoneyScreen = GameObject.Find("MoneyScreen");
        mCodeButtons = GameObject.Find("CodeButtons");
        mMoneySelectionButtons = GameObject.Find("MoneySelectionButtons");
        mMoneyScreen.SetActive(false);
        mCodeButtons.SetActive(false);
        mMoneySelectionButtons.SetActive(false);

        mCodeText = GameObject.Find("CodeText").GetComponent<Text>();

        mCashMashineContainerRT = GameObject.Find("CashMashineContainer").GetComponent<RectTransform>();
        mCashMashineContainerRT.localScale = Vector2.zero;
        mCashMashineContainerRT.transform.DOScale(Vector2.one, 0.4f).
            SetEase(Ease.OutBack).
            OnComplete(OnPopInComplete);

        // mDigitIndex is the next slot to fill, and at 4 it also blocks further presses while the
        // result is being shown.
        mDigitIndex = 0;
        mCodeDigits = new int[4];
    }

    int[] mCodeDigits;
    int mDigitIndex;
    public void OnCodeButtonClick(int codeDigit)
    {
        // Each press rebuilds the whole display from the stored earlier digits plus the new one.
        // For example, pressing 4 and then 7 shows "4   7   _   _".
        if (mDigitIndex < 4)
        {            
            switch(mDigitIndex)
            {
                case 0:
                    mCodeText.text = codeDigit.ToString() + "   _   _   _";
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_number1);
                    break;

                case 1:
                    mCodeText.text = mCodeDigits[0] + "   " + codeDigit.ToString() + "   _   _";
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_number2);
                    break;

                case 2:
                    mCodeText.text = mCodeDigits[0] + "   " + mCodeDigits[1] + "   " + codeDigit.ToString() + "   _";
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_number3);
                    break;

                case 3:
                    mCodeText.text = mCodeDigits[0] + "   " + mCodeDigits[1] + "   " + mCodeDigits[2] + "   " + codeDigit.ToString();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_number4);
                    break;
            }

            mCodeDigits[mDigitIndex] = codeDigit;
            mDigitIndex++;

            // The fourth digit triggers the comparison against the one accepted sequence, and only
            // a match sends the analytics event.
            if(mDigitIndex == 4)
            {
                if((mCodeDigits[0] == 1) && (mCodeDigits[1] == 9) && (mCodeDigits[2] == 6) && (mCodeDigits[3] == 6))
                {
                    Singleton<AnalyticsUtils>.Instance.SendGameFlowEventWithCheck(mModuleNameForAnalytics, AnalyticsUtils.FLOW__SCREEN44__CASH_MACHINE_CODE_OK, 0L);
                    StartCoroutine(ShowCodeResult(true));
                }
                else
                {
                    StartCoroutine(ShowCodeResult(false));
                }
            }
        }
    }

    IEnumerator ShowCodeResult(bool didSucceed)
    {
        // The result takes 3 s in total: a 0.5 s pause, then five 0.5 s steps that toggle the text
        // on, off, on, off, on, so it ends visible. On failure the blanks are set first, so they
        // blink in place of the wrong code.
        yield return new WaitForSeconds(0.5f);

        Singleton<AudioManager>.Instance.PlaySound(didSucceed ? AudioManager.Sound_s44_Cash_caspomat_success : AudioManager.Sound_s44_Cash_caspomat_fail);
        
        mCodeText.text = didSucceed ? mCodeText.text : "_   _   _   _";

        for(int i=0; i<5; i++)
        {   
            mCodeText.enabled = (i % 2 == 0);
            yield return new WaitForSeconds(0.5f);
        }

        if(didSucceed)
        {
            mCodeButtons.SetActive(false);
            mCodeScreen.SetActive(false);
            mMoneyScreen.SetActive(true);
            mMoneySelectionButtons.SetActive(true);           
        }
        else
        {
            // Resetting the index lets input resume. The old digits stay in the array and are
            // overwritten by the next presses.
            mDigitIndex = 0;
        }
    }

    public void OnMoneySelectionButton(int index)
    {
        // For example, index 1 becomes Money100.
        mCashMachineResult = (CashMashineResultEnum) (index + 1);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_choose_amount);

        OnClose();
    }

    public static void ShowPopup(string moduleNameForAnalytics)
    {
        var cashMachineCanvasPrefab = Instantiate(Resources.Load("CashMachineCanvas", typeof(GameObject))) as GameObject;

        cashMachineCanvasPrefab.GetComponent<Screen44CashMachineScript>().mModuleNameForAnalytics = moduleNameForAnalytics;

        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_enter);
    }

    private void OnPopInComplete()
    {
        mCodeButtons.SetActive(true);
    }

    public void OnClose()
    {
        mCashMashineContainerRT.transform.DOScale(Vector2.zero, 0.4f).
            SetEase(Ease.InBack).
            OnComplete(OnPopOutComplete);

        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_caspomat_close);
    }

    private void OnPopOutComplete()
    {
        Destroy(gameObject);
        // Unity's Destroy takes effect after the current frame, so this line still runs and passes
        // the stored result.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event_cacheMachineClosed", mCashMachineResult);
    }
}
