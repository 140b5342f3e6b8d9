/*
 * Carries the settings and runtime status of one hint: the target object, an angle, the screen
 * state text it belongs to, an enable time, a shape type and x/y offsets, plus a time counter. A
 * new instance always starts in the NoActive state with timeCounter at zero.
 */
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using UnityEngine;

public class HintDataVO
{
    public enum STATE
    {
        NoActive,
        WaitingForActivation,
        Active
    }

    public enum TYPE
    {
        Rounded,
        Regular
    }

    public GameObject obj;
    public float angle;
    public string screenState;
    public float enableTime;
    public STATE state;
    public TYPE type;
    public float xOffset;
    public float yOffset;
    public float timeCounter;

    public HintDataVO(GameObject pobj, string pscreenState, float penableTime, float pangle, TYPE ptype = TYPE.Rounded, float pxOffset = 0, float pyOffset = 0) 
    {
        obj = pobj;
        screenState = pscreenState;
        enableTime = penableTime;
        angle = pangle;

        state = STATE.NoActive;
        type = ptype;
        xOffset = pxOffset;
        yOffset = pyOffset;
    }
}
