/*
 * Tests for localisation: language switching on scene labels, the start language on a new run,
 * entry lookup and splitting, generated translations and the translation processor's retry.
 * LoadScene registers and loads a scene of four labels, one under an inactive view, and a
 * Localisation object whose device-language flag is set through Host.Set. Tests that need fresh
 * statics and saved data begin with NewRun.Start.
 */
using System.Collections.Generic;
using System.Linq;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests
{
    /// <summary>
    /// Labels from the last loaded scene, kept in fields so the tests can read their text after
    /// switching language.
    /// </summary>
    Text m_Play, m_Moves, m_Score, m_Back;

    static Text Label(Transform parent, string text)
    {
        var label = new GameObject(text, typeof(RectTransform)).AddComponent<Text>();
        label.transform.SetParent(parent, false);
        label.text = text;
        return label;
    }

    void LoadScene(bool autoSetDeviceLanguage)
    {
        // The scene builder runs again on every load, so it refreshes the fields each time.
        Host.RegisterScene("Localisation", () =>
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
            m_Play = Label(canvas, "Play");
            m_Moves = Label(canvas, "5 Moves");
            m_Score = Label(canvas, "Score");
            var view = new GameObject("View", typeof(RectTransform));
            view.transform.SetParent(canvas, false);
            // Back sits under an inactive object to check that hidden texts are localised too.
            view.SetActive(false);
            m_Back = Label(view.transform, "Back");
            var localisation = new GameObject("Localisation").AddComponent<Localisation>();
            Host.Set(localisation, "AutoSetDeviceLanguage", autoSetDeviceLanguage);
        });
        Host.LoadScene(0);
        Host.Frame();
    }

    [Fact]
    public void SwitchingLanguageTranslatesTheTextsThatHaveEntries()
    {
        NewRun.Start(NewRun.Dir());
        LoadScene(true);
        // Every label, including the hidden one, is expected to get a LocalisedText when the scene
        // loads.
        Assert.All(new[] { m_Play, m_Moves, m_Score, m_Back }, t => Assert.NotNull(t.GetComponent<LocalisedText>()));
        var free = LocalisedText.Begin(Label(m_Play.transform.parent, "Hint (free)"));
        free.entries = new List<LocalisationEntry> { new LocalisationEntry() };
        free.entries[0].Set("en", "Hint (free)");
        free.entries[0].Set("fr", "Indice (gratuit)");

        Localisation.SetLanguage("fr");
        // Score has no entry, so it stays unchanged; "5 Moves" becomes "5 Coups" with the number
        // kept.
        Assert.Equal(new[] { "Jouer", "5 Coups", "Score", "Retour" }, new[] { m_Play.text, m_Moves.text, m_Score.text, m_Back.text });
        Assert.Equal("Indice (gratuit)", free.text.text);
        Assert.Equal("fr", PlayerPrefs.GetString("LANGUAGE"));
        // Setting new text on a localised label is expected to be translated again by the next
        // frame.
        m_Moves.text = "4 Moves";
        Host.Frame();
        Assert.Equal("4 Coups", m_Moves.text);

        // An unknown code is ignored: the language and texts stay French.
        Localisation.SetLanguage("xx");
        Assert.Equal("fr", Localisation.CurrentLanguage);
        Assert.Equal("Jouer", m_Play.text);

        Localisation.SetLanguage("en");
        Assert.Equal(new[] { "Play", "4 Moves" }, new[] { m_Play.text, m_Moves.text });
    }

    [Theory]
    [InlineData(true, SystemLanguage.French, "Jouer")]
    [InlineData(true, SystemLanguage.Japanese, "Play")]
    [InlineData(false, SystemLanguage.French, "Spielen")]
    public void StartLanguageIsTheDevicesOrTheSavedChoice(bool autoSetDeviceLanguage, SystemLanguage device, string expected)
    {
        var dir = NewRun.Dir();
        NewRun.Start(dir);
        // The first run saves German as the chosen language, then quits.
        LoadScene(false);
        Localisation.SetLanguage("de");
        Host.Quit();

        NewRun.Start(dir);
        Host.SetSystemLanguage(device);
        // On the new run a device language with an entry wins when the flag is set; Japanese falls
        // back to English; with the flag off, the saved German is used.
        LoadScene(autoSetDeviceLanguage);
        Assert.Equal(expected, m_Play.text);
    }

    [Fact]
    public void EntriesAreFoundByKeyAndSplitOnWholeWords()
    {
        NewRun.Start(NewRun.Dir());
        var data = Localisation.Data;
        // Keys are matched ignoring case, surrounding spaces, punctuation and rich-text tags.
        Assert.Equal("Jouer", data.Get("  play!").Get("fr"));
        Assert.Equal("Packs de niveaux", data.Get("<b>Level Packs</b>").Get("fr"));
        Assert.Same(data.Get("Play"), data.Add("Play"));
        // Add returns null for text without an entry rather than creating one.
        Assert.Null(data.Add("Score"));
        Assert.Null(data.Get("Score"));

        var split = data.AddSplit("<color=#fff>Complete</color>\n3 Moves, Replay Hint");
        // Only whole words that have entries are found, so "Replay" does not give PLAY; keys are
        // upper case and sorted here with an ordinal comparison.
        Assert.Equal(new[] { "COMPLETE", "HINT", "MOVES" }, split.Select(e => e.Key).OrderBy(k => k, System.StringComparer.Ordinal));

        var more = new LocalisationEntry { Key = "MORE_MOVES" };
        more.SetDefaultValue("+5 Moves");
        var frenchOnly = new LocalisationEntry { Key = "SEUL" };
        frenchOnly.Set("fr", "Seul");
        data.Entries.AddRange(new[] { more, frenchOnly });
        // An entry with only French set returns null for other languages.
        Assert.Null(frenchOnly.Get("de"));
        Assert.Equal("HINT", data.AddSplit("Hint").Single().Key);
        Localisation.Reset();
        // After Reset the data no longer holds the built-in entries.
        Assert.Null(data.Get("Play"));
    }

    [Fact]
    public void GenerateTranslationsFillsMissingAndOutdatedTranslations()
    {
        NewRun.Start(NewRun.Dir());
        var data = Localisation.Data;
        var play = data.Get("Play");
        var back = data.Get("Back");
        // Changing the default value makes the existing translations out of date.
        play.SetDefaultValue("Play now");

        data.GenerateTranslations();
        // The outdated French and German entries for Play are regenerated as "[code] " plus the
        // default, while Back's French is kept.
        Assert.Equal(new[] { "[fr] Play now", "[de] Play now", "Retour" }, new[] { play.Get("fr"), play.Get("de"), back.Get("fr") });
        data.GenerateTranslations("es");
        Assert.True(data.Entries.All(e => e.Get("es") == "[es] " + e.DefaultValue));
    }

    [Theory]
    [InlineData("fr", "[fr] Play")]
    [InlineData("en", "Play|play")]
    public void TranslationIsRetriedOnceInLowerCaseWhenUnchanged(string code, string expected)
    {
        NewRun.Start(NewRun.Dir());
        var results = new List<string>();
        // The processor reports each result through the callback; "en" leaves "Play" unchanged, so
        // it is tried once more in lower case, giving two results.
        TranslationProcessor.Process(code, "Play", results.Add);
        Assert.Equal(expected, string.Join("|", results));
    }
}
