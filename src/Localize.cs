/*
 * Sets an attached Text and/or TextMeshPro label to the localized string for m_key once in Awake;
 * later language changes are not applied.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Localize : MonoBehaviour
{
    public Text m_text;
    public TextMeshProUGUI m_textMesh;

    public string m_key;

    void Awake()
    {              
        if(m_text != null)
        {
            m_text.text = LanguageManager.GetStringForKey(m_key);
        }  

        if (m_textMesh != null)
        {
            m_textMesh.text = LanguageManager.GetStringForKey(m_key);
        }
    }
}
