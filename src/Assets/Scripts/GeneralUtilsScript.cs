/*
 * Static helpers: typed readers that take an XML element's text or fall back to a default, a
 * setter for a named object's UI Text, a "0"/"1" string codec for bool arrays, recursive
 * activation of an object tree, and a zero-alpha copy of a color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class GeneralUtilsScript : MonoBehaviour {

    /// <summary>
    /// A missing element and unparsable text both yield defValue; bool.TryParse accepts "true" or
    /// "False" in any case but not "1", so an element containing 1 gives defValue.
    /// </summary>
    public static void setBoolValue(XmlElement xmlElement, out bool outValue, bool defValue)
    {
        if (xmlElement != null)
        {
            if (!bool.TryParse(xmlElement.InnerText, out outValue)) outValue = defValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setFloatValue(XmlElement xmlElement, out float outValue, float defValue)
    {
        if (xmlElement != null)
        {
            if (!float.TryParse(xmlElement.InnerText, out outValue)) outValue = defValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    /// <summary>
    /// A negative text such as "-1" fails uint parsing and yields defValue.
    /// </summary>
    public static void setUintlValue(XmlElement xmlElement, out uint outValue, uint defValue)
    {
        if (xmlElement != null)
        {
            if (!uint.TryParse(xmlElement.InnerText, out outValue)) outValue = defValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setIntlValue(XmlElement xmlElement, out int outValue, int defValue)
    {
        if (xmlElement != null)
        {
            if (!int.TryParse(xmlElement.InnerText, out outValue)) outValue = defValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setLonglValue(XmlElement xmlElement, out long outValue, long defValue)
    {
        if (xmlElement != null)
        {
            if (!long.TryParse(xmlElement.InnerText, out outValue)) outValue = defValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    /// <summary>
    /// GameObject.Find sees only active objects, so an inactive target counts as missing; a missing
    /// object or one without a Text component only logs a warning.
    /// </summary>
    public static void ReplaceLocalizedText(string gameObjectName, string newText)
    {
        bool txtReplaced = false;
        GameObject TextGO = GameObject.Find(gameObjectName);
        if (TextGO != null)
        {
            Text textcomp = TextGO.GetComponent<Text>();
            if (textcomp != null)
            {
                textcomp.text = newText;
                txtReplaced = true;
            }
        }

        if (!txtReplaced)
        {
            Debug.LogWarning("Did not manage to set " + newText + " to " + gameObjectName);
        }
    }

    /// <summary>
    /// Each element becomes one character, so {true, false, true} gives "101"; stringIntoBoolArray
    /// reverses this.
    /// </summary>
    public static string boolArrayIntoString(bool[] arr)
    {
        string str = string.Empty;
        for(int i=0; i<arr.Length; i++)
        {
            str += arr[i] ? "1" : "0";
        }
        return str;
    }

    public static bool[] stringIntoBoolArray(string str)
    {
        bool[] arr = new bool[str.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            // Any character other than '1' reads as false, so "1x1" gives true, false, true.
            arr[i] = str[i] == '1';
        }
        return arr;
    }

    /// <summary>
    /// Sets the object first, then recurses depth-first into every descendant, so the whole subtree
    /// ends in state a.
    /// </summary>
    public static void ActivateChildren(GameObject g, bool a)
    {       
        g.SetActive(a);
        foreach (Transform child in g.transform)
        {
            ActivateChildren(child.gameObject, a);
        }
    }

    public static Color GetColorTransparent(Color originalColor)
    {
        Color colorTransparent = new Color(originalColor.r, originalColor.g, originalColor.b, 0.0f);
        return colorTransparent;
    }
}
