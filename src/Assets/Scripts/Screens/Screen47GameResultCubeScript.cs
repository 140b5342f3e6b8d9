/*
 * Drives one answer card: Start collects child Images by name, SetAnswers resets the card and
 * shows one picture per index, and the result methods scale a result sprite in with DOTween and
 * call the given delegate when the tween ends. SetAnswers also restores the background that
 * SetRightAnswerForNoWinner swaps out, so run it before reusing the card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Screen47GameResultCubeScript : MonoBehaviour
{
    private Image[] mImages;
    private Image mResultImage;
    private Image mAnswerOverlay;
    private Image mAnswerCubeImage;

    private Sprite mRegularBackgroundSprite;

    private void Start()
    {
        mImages = new Image[5];
        Image[] images = GetComponentsInChildren<Image>();

        for (int i = 0; i < images.Length; i++)
        {
            // Every child Image name must have at least 11 characters, or Substring throws; names
            // starting with AnswerImage end in a digit from 1 to 5.
            if (images[i].name.Substring(0, 11) == "AnswerImage")
            {
                // Subtracting 49, the code of '1', turns the digit into a zero-based slot:
                // AnswerImage3 gives 51 - 49 = 2.
                int imageIndex = images[i].name[11] - 49;
                mImages[imageIndex] = images[i];
            }
            else if(images[i].name == "ResultImage")
            {
                mResultImage = images[i];
            }
            else if (images[i].name == "AnswerOverlay")
            {
                mAnswerOverlay = images[i];
            }
            else if (images[i].name == "AnswerCubeImage")
            {
                mAnswerCubeImage = images[i];
                // Keeps the starting background so SetAnswers can undo SetRightAnswerForNoWinner.
                mRegularBackgroundSprite = mAnswerCubeImage.sprite;
            }
        }
    }

    public void SetAnswers(Sprite[] pictures, List<int> answersIndexes)
    {
        mAnswerCubeImage.sprite = mRegularBackgroundSprite;

        // Zero scale hides the result until a result method tweens it up to 1.
        mResultImage.rectTransform.localScale = Vector2.zero;
        mResultImage.sprite = null;
        mAnswerOverlay.color = new Color(1, 1, 1, 0);

        for (int i = 0; i < mImages.Length; i++)
        {
            mImages[i].gameObject.SetActive(false);
        }
        // Slots past answersIndexes.Count stay hidden, and Count must not exceed five, the length
        // of mImages.
        for(int i = 0; i < answersIndexes.Count; i++)
        {
            mImages[i].sprite = pictures[answersIndexes[i]];
            mImages[i].gameObject.SetActive(true);
        }
    }
    public void SetRightAnswerForWinner(Sprite rightAnswerSprite, Screen47Manager.GameAnswerAnimationDelefate gameAnswerAninationDelegate)
    {
        mResultImage.sprite = rightAnswerSprite;
        // Only the winner path dims the card: the overlay reaches half alpha while the result
        // scales in over the same 0.5 seconds.
        mAnswerOverlay.DOFade(0.5f, 0.5f);
        mResultImage.rectTransform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            OnAnswerAnimationComplete(gameAnswerAninationDelegate);
        });
    }
    public void SetRightAnswerForNoWinner()
    {
        mAnswerCubeImage.sprite = mAnswerOverlay.sprite;
    }
    private void OnAnswerAnimationComplete(Screen47Manager.GameAnswerAnimationDelefate gameAnswerAninationDelegate)
    {
        gameAnswerAninationDelegate.Invoke();
    }
    public void SetWrongAnswer(Sprite wrongAnswerSprite, Screen47Manager.GameAnswerAnimationDelefate gameAnswerAninationDelegate)
    {
        mResultImage.sprite = wrongAnswerSprite;
        mResultImage.rectTransform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            OnAnswerAnimationComplete(gameAnswerAninationDelegate);
        });
    }
}
