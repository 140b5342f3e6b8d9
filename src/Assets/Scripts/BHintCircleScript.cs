/*
 * Hint that spins about its z axis each frame at ROTATE_SPEED while the base fades run.
 */
using UnityEngine;

public class BHintCircleScript : BHintsBase {

	public BHintCircleScript()
	{
	}

    protected override void Update()
    {
        gameObject.transform.Rotate(Vector3.forward * Time.deltaTime * ROTATE_SPEED);
        base.Update();
    }
}
