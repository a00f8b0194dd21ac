/*
 * Holds one localization table and loads its XML for a language from Resources into a key-to-text
 * dictionary used by LanguageManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

[CreateAssetMenu(menuName = "Localize/LanguageSettings")]
[System.Serializable]
public class LanguageSettings : ScriptableObject
{   
    [HideInInspector]
    public string m_selectedLanguage;

    private List<string> _keys = new List<string>();

    public List<string> Keys { get { return _keys; } }

    public void AddKey(string p_key)
    {        
        // Keeps the key list free of duplicates.
        if (!_keys.Contains(p_key))
        {
            _keys.Add(p_key);
        }
    }

    public Dictionary<string, string> LoadLanguageXML(string p_language = null)
    {
        if (string.IsNullOrEmpty(p_language))
        {
            p_language = LanguageManager.SelectedLanguage;
        }

        Dictionary<string, string> _dict = null;

        // The path is the asset name then the language, so an asset named Menu in English loads
        // "Menu/English"; with no such file this returns null.
        TextAsset _asset = Resources.Load<TextAsset>(this.name + "/" + p_language);
        if (_asset != null)
        {
            _dict = new Dictionary<string, string>();
            XmlDocument _doc = new XmlDocument();
            _doc.XmlResolver = null;
            _doc.LoadXml(_asset.text);
            XmlElement _root = _doc.DocumentElement;
            // Each child of the root must be an element with a Key attribute; a key repeated
            // within one file makes Add throw.
            foreach (XmlElement _child in _root.ChildNodes)
            {
                string _key = _child.Attributes["Key"].Value;
                _dict.Add(_key, _child.InnerText);
            }
        }

        return _dict;
    }
}
