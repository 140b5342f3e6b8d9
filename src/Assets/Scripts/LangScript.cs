/*
 * Holds the game's translated strings in a static table loaded from an XML TextAsset in Resources.
 * setLanguage reads the root element's child named after the language and stores each child's name
 * attribute together with its inner text. getString then looks names up in that table. Until
 * setLanguage runs, getString returns an empty string for every name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LangScript  {

    public static string[] LanguagesRealNames = new string[] { 
        "English",
        "Italiano",
        "Français",
        "Español",
        "Deutsch",
        "中文",
        "Русский",
        "Português",
        "한국어",
        "日本語",
        "Türkçe"
    };

    /// <summary>
    /// Matches LanguagesRealNames index for index. setLanguage and getCurrentLanguageIndex compare
    /// against these English names.
    /// </summary>
    public static string[] LanguagesReferenceNames = new string[] { 
        "English",
        "Italian",
        "French",
        "Spanish",
        "German",
        "Chinese",
        "Russian",
        "Portuguese",
        "Korean",
        "Japanese",
        "Turkish"
    };

    /// <summary>
    /// Returns the position of the current language in LanguagesReferenceNames. If the language is
    /// not listed, the loop runs to the end and returns the array length, which is 11.
    /// </summary>
    public static int getCurrentLanguageIndex()
    {
        int index = 0;

        for(; index < LanguagesReferenceNames.Length; index++)
        {
            if(currentLanguage == LanguagesReferenceNames[index])
            {
                break;
            }
        }

        return index;
    }

    public static void setLanguage(string language)
    {
        TextAsset textResource = (TextAsset)Resources.Load("Languages/languages_texts", typeof(TextAsset));
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(textResource.text);
        
        Strings = new Hashtable();
        
        // Indexing an XmlElement by name returns its first child element with that name, or null
        // if there is none. Each name attribute must be unique within one language, because
        // Hashtable.Add throws on a repeated key.
        XmlElement localized = doc.DocumentElement[language];
        if (localized != null)
        {
            IEnumerator elemEnum = localized.GetEnumerator();
            while (elemEnum.MoveNext())
            {
                XmlElement xmlItem = (XmlElement)elemEnum.Current;
                Strings.Add(xmlItem.GetAttribute("name"), xmlItem.InnerText);
            }
            
            currentLanguage = language;
        }
        else
        {
            Debug.Log("The specified language does not exist: " + language + ", switch to default language");
            
            // Falls back by calling itself with the configured default, which rebuilds Strings on
            // that call.
            setLanguage(AppConfigurationScript.DefaultLanguage);
        }
    }

    public static string getLanguage()
    {
        return currentLanguage;
    }
    
    public static string getString(string name)
    {	
        if(Strings == null)
        {
            return string.Empty;
        }

        // If you attempt to retrieve a string from the language file that does
        // not exist, log it to the console window
        
        if (!Strings.ContainsKey(name)) {
            Debug.LogWarning("The specified string does not exist: " + name);
            return string.Empty;
        }
        
        return (string)Strings[name];
    }
    private static Hashtable Strings;

    /// <summary>
    /// Starts at the default language even before any strings are loaded.
    /// </summary>
    private static string currentLanguage = AppConfigurationScript.DefaultLanguage;
}
