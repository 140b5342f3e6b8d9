/*
 * Fades a child Image in or out when the light is switched. While the light stays on, it makes
 * that Image flicker by easing its alpha toward a random value every one to two seconds.
 * SwitchLight sets the state, restarts both timers and restarts the flicker coroutine, and Update
 * drives both alpha animations from countdown counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LightScript : MonoBehaviour
{

    static float LIGHT_CHANGE_TIME = .7f;
    static float SWITCH_TIME = .25f;

    Image mLightOnImage;

    float mSwitchTimeCount;
    bool mSwitchOn;
    float mLightChaneTimeCount;
    float mLightChangeTargetAlphaValue;
    float mLighyChangeSourceAlphaValue;
    float mLightChangeStepChange;
    Coroutine mLightEffectCoroutine;

    // Use this for initialization
    void Start ()
    {
        // GetComponentsInChildren also returns components on this object itself, so the loop skips
        // that one and keeps the first child Image.
        Image[] childrenImages = GetComponentsInChildren<Image>();
        for (int i = 0; i < childrenImages.Length; i++) {
            if (childrenImages[i].gameObject != this.gameObject) {
                mLightOnImage = childrenImages[i];
                break;
            }

        }
    }

    public void SwitchLight(bool switchOn)
    {
        mSwitchOn = switchOn;
        mSwitchTimeCount = SWITCH_TIME;
        // Stopping the old coroutine keeps repeated switches from running two flicker loops at
        // once.
        if (mLightEffectCoroutine != null) {
            StopCoroutine(mLightEffectCoroutine);
            mLightEffectCoroutine = null;
        }
        mLightChaneTimeCount = 0;
        if (mSwitchOn) {
            mLightEffectCoroutine = StartCoroutine(MakeLightEffect());
        }
    }

    IEnumerator MakeLightEffect()
    {

        while (true) {
            yield return new WaitForSeconds(Random.Range(1f, 2f));
            mLightChangeTargetAlphaValue = Random.Range(.8f, 1f);
            mLighyChangeSourceAlphaValue = mLightOnImage.color.a;
            mLightChaneTimeCount = LIGHT_CHANGE_TIME;
        }
    }

    // UPDATE
    // ------------------------------------------------------------------------------------------------

    void Update ()
    {
        if (mSwitchTimeCount > 0) {
            mSwitchTimeCount -= Time.deltaTime;
            if ( mSwitchTimeCount <= 0) {
                mSwitchTimeCount = 0;
            }

            // The counter runs from 1 down to 0 over SWITCH_TIME, so alpha rises from 0 to 1 when
            // switching on and falls from 1 to 0 when switching off.
            float normalCounter = mSwitchTimeCount / SWITCH_TIME;
            mLightOnImage.color = new Color(mLightOnImage.color.r, mLightOnImage.color.g, mLightOnImage.color.b,
                mSwitchOn ? (1 - normalCounter) : normalCounter);
        }

        if (mLightChaneTimeCount > 0) {
            mLightChaneTimeCount -= Time.deltaTime;
            if ( mLightChaneTimeCount <= 0) {
                mLightChaneTimeCount = 0;
            }

            // The blend factor is 1 minus the remaining seconds, so it starts at 0.3 (1 - 0.7) and
            // reaches the target alpha when the counter hits 0.
            float alphaChanged = mLighyChangeSourceAlphaValue +
                    (1f - mLightChaneTimeCount) * (mLightChangeTargetAlphaValue - mLighyChangeSourceAlphaValue);

            mLightOnImage.color = new Color(mLightOnImage.color.r, mLightOnImage.color.g, mLightOnImage.color.b, alphaChanged);
        }

    }

}
