/*
 * Checks the debug menu's generated rows and callbacks, and two timing and randomness helpers.
 * Menu builds a scene whose settings container also holds the button, toggle and slider templates.
 * SeededRandom tests compare sequences drawn after seeding. TimeLapse tests save a past time in
 * prefs and read it back through focus events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolTests
{
    static RectTransform Template<T>(string name, Transform parent, bool valueLabel = false) where T : Component
    {
        // A template row carries a Title text and, for sliders, a Value text that shows the
        // current number.
        var row = Lib.Add<T>(name, parent).GetComponent<RectTransform>();
        Lib.Add<Text>("Title", row);
        if (valueLabel) Lib.Add<Text>("Value", row);
        return row;
    }

    static T_Debug Menu(out RectTransform settings)
    {
        Host.Reset();
        T_Debug menu = null;
        RectTransform rows = null;
        Lib.Scene(() =>
        {
            rows = Lib.Add<Image>("Settings").rectTransform;
            // The templates are children of the settings container, so the tests keep only active
            // rows; the four-title assert needs the templates to be inactive.
            menu = Lib.Add<T_Debug>("Debug", null, ("m_Settings", rows), ("Prefab_Button", Template<Button>("Button", rows)),
                ("Prefab_Toggle", Template<Toggle>("Toggle", rows)), ("Prefab_Slider", Template<Slider>("Slider", rows, true)));
        });
        Host.Frame();
        settings = rows;
        return menu;
    }

    [Fact]
    public void TDebugBuildsButtonsTogglesAndSlidersThatCallBack()
    {
        var menu = Menu(out var settings);
        var calls = new List<string>();
        menu.AddButton("resetData", () => calls.Add("reset"));
        menu.AddToggle("Sound", on => calls.Add("sound " + on), true);
        menu.AddToggle("Music", on => calls.Add("music " + on), false);
        menu.AddSlider("Speed", 1, 3, v => calls.Add("speed " + v), 2);
        var rows = settings.GetChildren().Where(r => r.gameObject.activeSelf).ToList();
        // Names are split into title-cased words, so "resetData" becomes "Reset Data".
        Assert.Equal(new[] { "Reset Data", "Sound", "Music", "Speed" }, rows.Select(r => r.Find("Title").GetComponent<Text>().text));
        Assert.Equal("2", rows[3].Find("Value").GetComponent<Text>().text);

        Host.Click(rows[0].gameObject);
        Host.Click(rows[1].gameObject);
        rows[3].GetComponent<Slider>().value = 1.5f;
        Assert.Equal("1.5", rows[3].Find("Value").GetComponent<Text>().text);
        // Adding Sound as true reports "sound True" at once, Music as false reports nothing, and
        // the slider reports its start value 2. The click and the value change follow in order.
        Assert.Equal(new[] { "sound True", "speed 2", "reset", "sound False", "speed 1.5" }, calls);
    }

    [Fact]
    public void TDebugTitlesEachWordAndLabelsTheClampedSliderValue()
    {
        var menu = Menu(out var settings);
        float speed = 0;
        menu.AddButton("reset_data", () => { });
        // The start value 5 lies outside 1..3, so it is clamped to 3 for both the callback and the
        // label.
        menu.AddSlider("Speed", 1, 3, v => speed = v, 5);
        var rows = settings.GetChildren().Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal("Reset Data", rows[0].Find("Title").GetComponent<Text>().text);
        Assert.Equal((3f, "3"), (speed, rows[1].Find("Value").GetComponent<Text>().text));
    }
}

public class SeededRandomAndTimeLapseTests
{
    static List<object> Draw(int count)
    {
        var list = new[] { "a", "b", "c", "d" };
        // Each round draws four values, so Draw(5) gives 20 in a fixed order.
        return Enumerable.Range(0, count).SelectMany(i => new object[] { SeededRandom.NextValue, SeededRandom.Range(0, 10), SeededRandom.Range(1f, 2f), list.GetSeededRandom() }).ToList();
    }

    [Fact]
    public void SeededRandomRepeatsItsValuesForASeed()
    {
        Host.Reset();
        SeededRandom.SetSeed(7);
        var first = Draw(5);
        SeededRandom.SetSeed(7);
        Assert.Equal(first, Draw(5));
        SeededRandom.SetSeed(8);
        Assert.NotEqual(first, Draw(5));
        Assert.Null(new string[0].GetSeededRandom());

        // With a second argument of 3, the fourth value equals the first and only three distinct
        // values appear, so the sequence repeats every three draws.
        SeededRandom.SetSeed(5, 3);
        var values = Enumerable.Range(0, 4).Select(i => SeededRandom.NextValue).ToList();
        Assert.Equal(values[0], values[3]);
        Assert.Equal(3, values.Distinct().Count());
    }

    [Fact]
    public void TimeLapseReportsTheSecondsAwayOnFocus()
    {
        var dir = NewRun.Dir();
        NewRun.Start(dir);
        int? away = null;
        Lib.Scene(() => Lib.Add<TimeLapse>("TimeLapse").OnTimeLapse = s => away = s);
        // Gaining focus with no earlier loss reports nothing; losing and regaining focus right
        // away reports 0 seconds.
        Host.Focus(true);
        Assert.Null(away);
        Host.Focus(false);
        Host.Focus(true);
        Assert.Equal(0, away);

        // A time 90 seconds in the past is saved; after the next run regains focus it reports 89
        // to 91 seconds, allowing for rounding and elapsed time.
        PlayerPrefs.SetString("TimeLapse", DateTime.UtcNow.AddSeconds(-90).ToString());
        Host.Quit();
        NewRun.Start(dir);
        Lib.Scene(() => Lib.Add<TimeLapse>("TimeLapse").OnTimeLapse = s => away = s);
        Host.Focus(true);
        Assert.InRange(away.Value, 89, 91);
    }
}
