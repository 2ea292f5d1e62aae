/*
 * Exercises the JuicyBlocks utility helpers: alphanumeric sorting, segment-box raycasts, rect and
 * RectTransform maths, vector and scalar helpers, collection extensions, seeded shuffling, score
 * formatting and UIContext property-path lookup. Most tests call Host.Reset and then compare
 * helper results with hand-worked values. The last test also sets an environment variable,
 * registers and loads a scene that creates the App, and then reads level data through nested
 * UIContext objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.UI;
using MelvaTia.JuicyBlocks.Utils;
using UnityEngine;
using Xunit;

public class UtilsTests
{
    /// <summary>
    /// Compares each component separately within 1e-4.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 1e-4f);
        Assert.Equal(expected.y, actual.y, 1e-4f);
    }

    [Fact]
    public void AlphaNumericComparerOrdersNumbersByValue()
    {
        Host.Reset();
        var names = new List<string> { "item10", "b", "item2", "a10", "10", "a9zz", "item1", "9", "a2b" };
        names.Sort(AlphaNumericComparer.Default);
        // Digit runs compare by value, so "9" precedes "10" and "a9zz" precedes "a10", and a name
        // starting with digits sorts before letters.
        Assert.Equal(new[] { "9", "10", "a2b", "a9zz", "a10", "b", "item1", "item2", "item10" }, names);
    }

    [Theory]
    [InlineData(-1f, 0.5f, 1f, 0.5f, true, 0.5f)]
    [InlineData(0.5f, 3f, 0.5f, -1f, true, 0.5f)]
    [InlineData(0.5f, 0.5f, 5f, 5f, true, 0f)]
    [InlineData(-1f, 2f, 1f, 2f, false, 1f)]
    [InlineData(-1f, 1f, 1f, 3f, false, 1f)]
    public void RaycastAgainstBoxGivesTheFractionOfTheFirstHit(float x0, float y0, float x1, float y1, bool hit, float fraction)
    {
        Host.Reset();
        float result;
        Assert.Equal(hit, Collisions.RaycastAgainstBox(new Vector2(x0, y0), new Vector2(x1, y1), new Rect(0f, 0f, 1f, 1f), out result));
        Assert.Equal(fraction, result, 1e-4f);
    }

    [Fact]
    public void RectExtensionsMapTranslateScaleAndIntersect()
    {
        Host.Reset();
        var rect = new Rect(10f, 20f, 40f, 20f);
        // (20-10)/40 = 0.25 and (50-20)/20 = 1.5, which is left above 1 because the mapping is
        // unclamped.
        Near(new Vector2(0.25f, 1.5f), rect.PointToNormalizedUnclamped(new Vector2(20f, 50f)));
        Near(new Vector2(20f, 50f), rect.NormalizedToPointUnclamped(new Vector2(0.25f, 1.5f)));
        Assert.Equal(new Rect(11f, 18f, 40f, 20f), rect.Translate(new Vector2(1f, -2f)));
        // Scale multiplies both corners: min (10,20) becomes (20,60) and max (50,40) becomes
        // (100,120).
        Assert.Equal(Rect.MinMaxRect(20f, 60f, 100f, 120f), rect.Scale(new Vector2(2f, 3f)));
        // UnNegative turns a rect with reversed min and max into the same area with positive size.
        Assert.Equal(Rect.MinMaxRect(0f, 0f, 2f, 3f), Rect.MinMaxRect(2f, 3f, 0f, 0f).UnNegative());
        // The overlap is x 30 to 50 and y 20 to 25.
        Assert.Equal(Rect.MinMaxRect(30f, 20f, 50f, 25f), RectExtensions.Intersect(rect, Rect.MinMaxRect(30f, 0f, 60f, 25f)));
    }

    [Fact]
    public void RectTransformFillsItsParentAndMapsNormalizedPoints()
    {
        Host.Reset();
        var parent = new GameObject("Parent").AddComponent<RectTransform>();
        parent.sizeDelta = new Vector2(100f, 50f);
        parent.position = new Vector3(10f, 20f, 0f);
        var child = new GameObject("Child").AddComponent<RectTransform>();
        child.SetParent(parent, false);
        child.sizeDelta = new Vector2(7f, 7f);
        child.anchoredPosition = new Vector2(3f, 4f);

        child.FillParent();
        // FillParent overrides the earlier sizeDelta and anchoredPosition so that the child covers
        // exactly the parent's rect.
        Assert.Equal(parent.rect, child.rect);
        // With the 100x50 rect centred on (10,20), x maps to 10-50+25 = -15 and y to 20-25+50 =
        // 45.
        Near(new Vector2(-15f, 45f), child.NormalizedPointToScreenPoint(new Vector2(0.25f, 1f), null));
        Near(new Vector2(0.25f, 1f), child.ScreenPointToNormalizedPoint(new Vector2(-15f, 45f), null));
    }

    [Fact]
    public void VectorAndMathUtilities()
    {
        Host.Reset();
        Assert.Equal(new Vector2(1f, 2f), new Vector3(1f, 2f, 3f).XY());
        Assert.Equal(new Vector3(1f, 2f, 5f), new Vector2(1f, 2f).WithZ(5f));
        // (5-2)/(4-2) = 1.5, beyond 1 because the result is unclamped.
        Assert.Equal(1.5f, Maths.InverseLerpUnclamped(2f, 4f, 5f));
        Assert.Equal(0.75f, MathUtils.PowLerpAmount(0.5f, 2f), 1e-5f);
        // The fractional part of -1.25 is taken upward from -2, giving 0.75.
        Assert.Equal(0.75f, MathUtils.Frac(-1.25f), 1e-5f);
        Assert.Equal(0.36015625f, MathUtils.FlashWarning(2f, 0.4f, 0.125f, 1f), 1e-5f);
        Assert.Equal(1f, MathUtils.FlashWarning(2f, 0.4f, 1f, 1f), 1e-5f);
        int a = 1, b = 2;
        // 1 before 2 counts as out of order here: the call swaps them and returns true, and a
        // second call on (2,1) returns false.
        Assert.True(MathUtils.SwapIfOutOfOrder(ref a, ref b));
        Assert.Equal((2, 1), (a, b));
        Assert.False(MathUtils.SwapIfOutOfOrder(ref a, ref b));
    }

    [Fact]
    public void CollectionExtensionsAddRemoveAndPick()
    {
        Host.Reset();
        ICollection<int> set = new HashSet<int>();
        Assert.True(set.IsEmpty());
        Assert.True(Enumerable.Range(0, 0).IsEmpty());
        set.AddRange(new[] { 1, 2, 3, 4 });
        set.RemoveRange(new[] { 2, 4 });
        Assert.Equal(new[] { 1, 3 }, set.OrderBy(i => i));
        Assert.False(set.Where(i => i > 0).IsEmpty());
        Assert.Contains(set.SelectRandom(), set);
        // On an empty list SelectRandom throws, while SelectRandomOrDefault returns the element
        // default, 0 for int.
        Assert.Throws<ArgumentException>(() => new List<int>().SelectRandom());
        Assert.Equal(0, new List<int>().SelectRandomOrDefault());
    }

    [Fact]
    public void ShuffleIsARepeatablePermutation()
    {
        Host.Reset();
        var first = Enumerable.Range(0, 20).ToList();
        // Host.Reset runs before each shuffle, so the list and the array must come out in the same
        // order.
        first.Shuffle();
        Host.Reset();
        var second = Enumerable.Range(0, 20).ToArray();
        second.Shuffle();
        Assert.Equal(first, second);
        // The shuffled list must differ from 0..19 yet still hold each value once.
        Assert.NotEqual(Enumerable.Range(0, 20), first);
        Assert.Equal(Enumerable.Range(0, 20), first.OrderBy(i => i));
    }

    [Fact]
    public void FormatScoreGroupsThousands()
    {
        Host.Reset();
        // Invariant culture fixes the group separator as a comma whatever culture the machine
        // uses.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("1,234,567", TextUtils.FormatScore(1234567));
    }

    [Fact]
    public void UIContextReadsPropertyPathsOfItsOwnOrItsParentsLevel()
    {
        // JUICYBLOCKS_DATA is pointed at a fresh temporary directory before Host.Reset and the
        // scene load.
        Environment.SetEnvironmentVariable("JUICYBLOCKS_DATA", Directory.CreateTempSubdirectory().FullName);
        Host.Reset();
        Host.RegisterScene("Game", () => new GameObject("App").AddComponent<App>().m_Config = Resources.Load<AppConfig>("APP"));
        Host.LoadScene(0);
        var packs = App.Instance.Metagame.LevelPacks;
        var parent = new GameObject("Parent").AddComponent<UIContext>();
        var child = new GameObject("Child").AddComponent<UIContext>();
        child.transform.SetParent(parent.transform, false);
        parent.Level = packs[1].Levels[1];
        App.Instance.ActiveLevel = packs[0].Levels[2];

        // The child has no Level of its own, so it reads the parent's: Levels[1] has Number 2 and
        // belongs to pack "BERRY".
        Assert.Equal(2, child.GetPropertyValue("Level.Number"));
        Assert.Equal("BERRY", child.GetPropertyValue("Level.Pack.ID"));
        Assert.Equal("Juicy", child.GetPropertyValue("LevelPack.DisplayName"));
        // An unknown member, whether nested or at the top level, yields null rather than throwing.
        Assert.Null(child.GetPropertyValue("Level.Nothing"));
        Assert.Null(child.GetPropertyValue("Nothing"));
        child.transform.SetParent(null, false);
        // Once detached, the child falls back to App.Instance.ActiveLevel, Levels[2], whose Number
        // is 3.
        Assert.Equal(3, child.GetPropertyValue("Level.Number"));
        App.Instance.ActiveLevel = null;
        // With no active level the whole path resolves to null.
        Assert.Null(child.GetPropertyValue("Level.Pack.ID"));
    }
}
