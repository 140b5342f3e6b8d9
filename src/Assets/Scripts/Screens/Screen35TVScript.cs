/*
 * Drives a TV picture sprite from Screen35Manager.mTVGameSprites, with a noise overlay and a
 * hidden solution overlay that Start finds among the children by name. Pictures can be set by
 * index, set by direct sprite, or set after a short flash of sprite 0, and the TV opens and closes
 * by toggling its GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Screen35TVScript : MonoBehaviour {

    SpriteRenderer mTVPic;
    SpriteRenderer mNoise;
    SpriteRenderer mSolution;
    /// <summary>
    /// Stays -1 until an index is set; SetPicSprite leaves it unchanged.
    /// </summary>
    int mCurrentIndex = -1;

    void Start() {
        mTVPic = GetComponent<SpriteRenderer>();
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++) {
            // GetComponentsInChildren also returns this object's own renderer, which is skipped
            // unless it carries one of these names.
            if (renderers[i].name == "TVNoise") {
                mNoise = renderers[i];
            } else if (renderers[i].name == "Solution") {
                mSolution = renderers[i];
                mSolution.enabled = false;
            }
        }
    }    

    public int GetCurrentIndex() {
        return mCurrentIndex;
    }

    public void SetPicIndex(int index, bool showNoise = true) {
        mTVPic.sprite = Screen35Manager.mTVGameSprites[index];
        mNoise.enabled = showNoise;
        mCurrentIndex = index;
    }

    public void SetPicSprite(Sprite sprite, bool showNoise = true)
    {
        mTVPic.sprite = sprite;
        mNoise.enabled = showNoise;
    }

    public void SetPicDelayIndex(int index) {
        StartCoroutine(SetPicDelayIndexInternal(index));
        // The index is recorded at once, while the sprite changes about 0.05 seconds later.
        mCurrentIndex = index;
    }

    IEnumerator SetPicDelayIndexInternal(int index) {
        // Shows sprite 0 first, so even a repeated index visibly flickers.
        mTVPic.sprite = Screen35Manager.mTVGameSprites[0];
        yield return new WaitForSeconds(0.05f);
        mTVPic.sprite = Screen35Manager.mTVGameSprites[index];
    }

    public void OpenTVAndSetPicIndexZero() {
        this.gameObject.SetActive(true);
        SetPicIndex(0, false);
    }

    public void OpenTV() {
        this.gameObject.SetActive(true);
    }

    public void CloseTV() {
        this.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Nothing here disables the solution overlay again once it is shown.
    /// </summary>
    public void ShowSlution() {
        this.gameObject.SetActive(true);
        SetPicIndex(0, true);
        mSolution.enabled = true;
    }
}
