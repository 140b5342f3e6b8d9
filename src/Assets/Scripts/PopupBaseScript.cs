/*
 * Holds the time a popup opened, which subclasses record in Start.
 */
using UnityEngine;

public class PopupBaseScript : MonoBehaviour
{
    protected float mPopupStartTime;
}
