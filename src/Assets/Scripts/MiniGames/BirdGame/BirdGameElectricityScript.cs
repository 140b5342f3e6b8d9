/*
 * Electric barrier whose glow child and two base sprites follow an on/off flag; Start finds the
 * children by name and then resets to on. EnableElectricity records the flag at any time but only
 * changes visuals after Start, and since Start ends with Reset, a call made earlier is overridden
 * by the on state.
 */
using UnityEngine;

public class BirdGameElectricityScript : MonoBehaviour {

	private GameObject mElectricityLight;
    private SpriteRenderer mDownBase;
    private SpriteRenderer mUpBase;
    private bool mStartFunctionFinished = false;

    private bool mBIsOn = true;

	public BirdGameElectricityScript()
	{
	}

    void Start()
    {
        SpriteRenderer[] childSRs = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < childSRs.Length; i++)
        {
            if (childSRs[i].name == "ElectricityLight")
            {
                mElectricityLight = childSRs[i].gameObject;
            } else if (childSRs[i].name == "Down")
            {
                mDownBase = childSRs[i];
            } else if (childSRs[i].name == "Up")
            {
                mUpBase = childSRs[i];
            }
        }
        mStartFunctionFinished = true;
        Reset();
    }

    public void Reset()
    {
        if (mStartFunctionFinished)
        {
            mBIsOn = true;
            EnableElectricity(mBIsOn);
        }
    }

    public void EnableElectricity(bool bEnable)
    {
        mBIsOn = bEnable;
        if (mStartFunctionFinished)
        {
            mElectricityLight.SetActive(bEnable);
            // Both bases take the same sprite pair, read as static fields of Screen40Manager.
            mDownBase.sprite = mBIsOn ? Screen40Manager.mElectricityBaseOnSprite : Screen40Manager.mElectricityBaseOffSprite;
            mUpBase.sprite = mBIsOn ? Screen40Manager.mElectricityBaseOnSprite : Screen40Manager.mElectricityBaseOffSprite;
        }
    }

}
