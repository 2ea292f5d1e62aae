/*
 * Tests for Prefs across runs: typed values, lists, dictionaries, enums and decimals, encryption
 * of saved values, and when each save type writes the file. MakePrefs adds a Prefs object to a
 * fresh scene with the chosen save type and encryption flag. Each test runs NewRun.Start twice on
 * the same folder, so values can only be read back from the saved file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SYLELIX;
using UnityEngine;
using Xunit;

public class PrefsTests
{
    static void MakePrefs(Prefs.SaveType saveType, bool encrypted = false)
    {
        // Sets the save type and encryption through field names on the added component.
        Lib.Scene(() => Lib.Add<Prefs>("Prefs", null, ("saveType", saveType), ("m_enableEncryption", encrypted)));
    }

    [Fact]
    public void SavesTypedValuesListsAndDictionariesForTheNextRun()
    {
        var dir = NewRun.Dir();
        NewRun.Start(dir);
        MakePrefs(Prefs.SaveType.SaveOnSet);
        Prefs.Set("int", 5);
        Prefs.Set("float", 1.5f);
        Prefs.Set("bool", true);
        Prefs.Set("string", "hi");
        Prefs.Set("promo", new PromoSave { code = "A", count = 2 });
        Prefs.SetList("list", new List<PromoSave> { new PromoSave { code = "B" } });
        Prefs.SetDictionary("dict", new Dictionary<int, PromoSave> { { 3, new PromoSave { count = 4 } } });
        Prefs.SetDictionary("names", new Dictionary<string, int> { { "ann", 7 } });
        Prefs.Set("enum", Prefs.SaveType.Manual);
        Prefs.Set("decimal", 2.5m);

        // Starts again on the same folder, so the values must come back from the saved file.
        NewRun.Start(dir);
        MakePrefs(Prefs.SaveType.SaveOnSet);
        Assert.Equal((5, 1.5f, true, "hi"), (Prefs.Get<int>("int"), Prefs.Get<float>("float"), Prefs.Get<bool>("bool"), Prefs.Get<string>("string")));
        Assert.Equal(("A", 2), (Prefs.Get<PromoSave>("promo").code, Prefs.Get<PromoSave>("promo").count));
        Assert.Equal("B", Prefs.GetList<PromoSave>("list").Single().code);
        Assert.Equal(4, Prefs.GetDictionary<int, PromoSave>("dict")[3].count);
        Assert.Equal(7, Prefs.GetDictionary<string, int>("names")["ann"]);
        Assert.Equal((Prefs.SaveType.Manual, 2.5m), (Prefs.Get<Prefs.SaveType>("enum"), Prefs.Get<decimal>("decimal")));
        Assert.Empty(Prefs.GetList<int>("none"));
        Prefs.Delete("int");
        Assert.False(Prefs.HasKey("int"));
        // A deleted key reads back as the type's default value.
        Assert.Equal(0, Prefs.Get<int>("int"));
        Prefs.Reset();

        // Reset must also clear the file, so the third run finds no keys.
        NewRun.Start(dir);
        MakePrefs(Prefs.SaveType.SaveOnSet);
        Assert.False(Prefs.HasKey("string"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EncryptsOnlyTheValuesInTheFile(bool encrypted)
    {
        var dir = NewRun.Dir();
        NewRun.Start(dir);
        MakePrefs(Prefs.SaveType.SaveOnSet, encrypted);
        Prefs.Set("name", "secret-value");
        Prefs.SetList("items", new List<int> { 7 });
        var text = File.ReadAllText(Prefs.Path);
        // Key names stay readable either way; only the value's text is hidden when encryption is
        // on.
        Assert.Contains("name", text);
        Assert.Equal(!encrypted, text.Contains("secret-value"));

        NewRun.Start(dir);
        MakePrefs(Prefs.SaveType.SaveOnSet, encrypted);
        Assert.Equal("secret-value", Prefs.Get<string>("name"));
        Assert.Equal(new List<int> { 7 }, Prefs.GetList<int>("items"));
    }

    [Theory]
    [InlineData(Prefs.SaveType.SaveOnSet, "", true)]
    [InlineData(Prefs.SaveType.SaveOnQuit, "", false)]
    [InlineData(Prefs.SaveType.SaveOnQuit, "focus", true)]
    [InlineData(Prefs.SaveType.SaveOnQuit, "quit", true)]
    [InlineData(Prefs.SaveType.Manual, "focus quit", false)]
    [InlineData(Prefs.SaveType.Manual, "save", true)]
    public void WritesWhenItsSaveTypeSays(Prefs.SaveType saveType, string events, bool saved)
    {
        var dir = NewRun.Dir();
        NewRun.Start(dir);
        MakePrefs(saveType);
        Prefs.Set("key", 1);
        // The events named in the string are applied in a fixed order: focus loss, then quit, then
        // a manual save.
        if (events.Contains("focus")) Host.Focus(false);
        if (events.Contains("quit")) Host.Quit();
        if (events.Contains("save")) Prefs.Save();

        NewRun.Start(dir);
        MakePrefs(saveType);
        // SaveOnSet writes at once; SaveOnQuit waits for focus loss or quit; Manual writes only on
        // Save.
        Assert.Equal(saved, Prefs.HasKey("key"));
    }
}
