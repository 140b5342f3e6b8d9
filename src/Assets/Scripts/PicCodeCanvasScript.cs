
/*
 * Plays a show animation on start and a hide animation on request, then destroys itself when
 * OnHideAnimationFinished is called.
 */
using UnityEngine;

public class PicCodeCanvasScript : MonoBehaviour
{
    private Animator mAnimator;

    private void Start()
    {
        mAnimator = GetComponent<Animator>();
        mAnimator.Play("PicCodeShowAnimation");
    }

    public void HidePicCode()
    {
        mAnimator.Play("PicCodeHideAnimation");
    }

    public void OnHideAnimationFinished()
    {
        Destroy(gameObject);
    }
}
