/*
 * Hint that turns its image by param times 90 degrees, so param 1 gives 90, before the base fade
 * runs.
 */
using UnityEngine;

public class BHintArrowScript : BHintsBase {

	public BHintArrowScript()
	{
	}

    public override void ShowHintCircle(float startTime, int param)
    {
        if (hintImage != null)
        {
            hintImage.transform.eulerAngles = new Vector3(0, 0, param * 90);
        }
        base.ShowHintCircle(startTime, param);
    }
}
