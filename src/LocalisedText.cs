/*
 * Keeps a UI Text in the current language. Begin attaches the component, records the Text's
 * current string as the untranslated source and asks the data for the entries found in it, and
 * Init subscribes Localise to language changes once. LateUpdate picks up text set by other code,
 * and Localise rebuilds the display by replacing each entry's English value with the current
 * language's value.
 */
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LocalisedText : MonoBehaviour
{
    public Text text;
    public string value;
    public string valueRaw;
    bool m_Init = false;
    public List<LocalisationEntry> entries = new List<LocalisationEntry>();

    public static LocalisedText Begin(Text text)
    {
        var localisedText = Util.GetOrAddComponent<LocalisedText>(text.gameObject);
        localisedText.Reset(text);
        localisedText.Init();
        return localisedText;
    }

    void Reset(Text text)
    {
        this.text = text;
        valueRaw = value = text.text;
        if (!string.IsNullOrEmpty(valueRaw))
        {
            entries = Localisation.Data.AddSplit(valueRaw);
        }
    }

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (m_Init) { return; }
        m_Init = true;
        Localisation.Instance.OnLanguageChanged += Localise;
    }

    void LateUpdate()
    {
        if (entries.Count == 0)
        {
            enabled = false;
            return;
        }
        // value is the last string this component wrote, so a difference means outside code
        // replaced the text, and that new text becomes the untranslated source.
        if (value != text.text)
        {
            valueRaw = value = text.text;

            if (!string.IsNullOrEmpty(valueRaw))
            {
                if (Localisation.Data.GenerateNewEntries)
                {
                    entries = Localisation.Data.AddSplit(valueRaw);
                }
                Localise();
            }
        }
    }

    void Localise()
    {
        if (entries.Count == 0) {return;}

        if (!string.IsNullOrEmpty(valueRaw))
        {
            value = valueRaw;
            foreach (var entry in entries)
            {
                value = Regex.Replace(value, Regex.Escape(entry.DefaultValue), entry.Get(Localisation.CurrentLanguage), RegexOptions.IgnoreCase);
            }
            text.text = value;
        }
    }
}
