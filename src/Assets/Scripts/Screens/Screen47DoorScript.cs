/*
 * Plays the open or close animation state on this object's Animator, which Start caches, so calls
 * must follow Start.
 */
using UnityEngine;

public class Screen47DoorScript : MonoBehaviour
{
    private Animator mAnimator;

    private void Start()
    {
        mAnimator = GetComponent<Animator>();
    }

    public void OpenDoor()
    {
        mAnimator.Play("Screen47DoorOpenAnimation");
    }
    public void CloseDoor()
    {
        mAnimator.Play("Screen47DoorCloseAnimation");
    }
}
