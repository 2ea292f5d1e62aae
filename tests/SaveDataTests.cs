/*
 * Tests that SaveData keeps a tree of values across runs of the program. FirstRun points the
 * JUICYBLOCKS_DATA environment variable at a new temporary folder and then calls NextRun. NextRun
 * resets Host and clears SaveData's cached root, so the next read of SaveData.Root must come from
 * stored data rather than from the object tree of the current run. Each round-trip test writes
 * through the root's typed setters, calls SaveData.Save, calls NextRun and reads the values back.
 * The reads therefore only pass if Save ran before the restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Quatatix.Utils;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
    /// <summary>
    /// Save and Load use the same two keys, "Name" and "Level", so a Profile written by Set can be
    /// rebuilt by Get&lt;Profile&gt; or filled in place by Load.
    /// </summary>
    class Profile : ISaveable<SaveDictionary>
    {
        public string Name = "";
        public int Level;
        public void Save(SaveDictionary data) { data.Set("Name", Name); data.Set("Level", Level); }
        public void Load(SaveDictionary data) { Name = data.Get<string>("Name"); Level = data.Get<int>("Level"); }
    }

    /// <summary>
    /// Has no save support, so it serves to check the errors that Get and Set report.
    /// </summary>
    class Unsaveable { }

    static void FirstRun()
    {
        // Each FirstRun gets its own new folder, so no test reads data that another test saved.
        Environment.SetEnvironmentVariable("JUICYBLOCKS_DATA", Directory.CreateTempSubdirectory().FullName);
        NextRun();
    }

    // A new run of the program: PlayerPrefs read again from its file, and SaveData's statics start empty.
    static void NextRun()
    {
        Host.Reset();
        // s_Root is private and static, so reflection is the only way to drop it; with it null,
        // the next SaveData.Root reads from storage.
        typeof(SaveData).GetField("s_Root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void RootTreeIsSavedAndLoadedBackWithItsTypesOnTheNextRun()
    {
        FirstRun();
        var root = SaveData.Root;
        root.SetPrimitive("bool", true);
        root.SetPrimitive("sbyte", (sbyte)-5);
        root.SetPrimitive("byte", (byte)200);
        root.SetPrimitive("short", (short)-300);
        root.SetPrimitive("ushort", (ushort)60000);
        root.SetPrimitive("int", -70000);
        // 4000000000 is above int.MaxValue (2147483647), and the ulong value below is above
        // long.MaxValue, so both check that unsigned types keep their full range.
        root.SetPrimitive("uint", 4000000000u);
        root.SetPrimitive("long", -9000000000L);
        root.SetPrimitive("ulong", 18000000000000000000UL);
        root.SetPrimitive("float", 0.1f);
        root.SetPrimitive("double", 1.0 / 3);
        root.SetPrimitive("decimal", 12.345m);
        root.SetPrimitive("char", '|');
        // The char and this string hold '|', '/' and ':', so the round trip is also checked with
        // punctuation inside values.
        root.SetString("string", "a/b|c:d");
        root.SetNullable<int>("nullable", 7);
        root.SetNullable<int>("none", null);
        var inner = root.Dictionary("inner");
        inner.SetString("name", "x");
        var list = inner.List("list");
        list.SetPrimitive(0, 1.5);
        list.SetString(1, "two");
        list.List(2).SetPrimitive(0, 3);
        SaveData.Save();

        NextRun();
        root = SaveData.Root;
        // The reloaded "inner" is a different object, which shows the tree was rebuilt from
        // storage and not kept from the previous run.
        Assert.NotSame(inner, root.Dictionary("inner"));
        Assert.Equal(16, root.Count);
        Assert.True(root.GetPrimitive("bool", false));
        Assert.Equal((sbyte)-5, root.GetPrimitive("sbyte", (sbyte)0));
        Assert.Equal((byte)200, root.GetPrimitive("byte", (byte)0));
        Assert.Equal((short)-300, root.GetPrimitive("short", (short)0));
        Assert.Equal((ushort)60000, root.GetPrimitive("ushort", (ushort)0));
        Assert.Equal(-70000, root.GetPrimitive("int", 0));
        Assert.Equal(4000000000u, root.GetPrimitive("uint", 0u));
        Assert.Equal(-9000000000L, root.GetPrimitive("long", 0L));
        Assert.Equal(18000000000000000000UL, root.GetPrimitive("ulong", 0UL));
        Assert.Equal(0.1f, root.GetPrimitive("float", 0f));
        Assert.Equal(1.0 / 3, root.GetPrimitive("double", 0.0));
        Assert.Equal(12.345m, root.GetPrimitive("decimal", 0m));
        Assert.Equal('|', root.GetPrimitive("char", ' '));
        Assert.Equal("a/b|c:d", root.GetString("string"));
        Assert.Equal(7, root.GetNullable<int>("nullable"));
        Assert.Null(root.GetNullable<int>("none"));
        // "int" was saved as an int, so asking for a long gives null rather than a widened value.
        Assert.Null(root.GetNullable<long>("int"));
        // A key that was never saved gives back the default passed in, here 9.
        Assert.Equal(9, root.GetPrimitive("missing", 9));
        list = root.Dictionary("inner").List("list");
        Assert.Equal("x", root.Dictionary("inner").GetString("name"));
        Assert.Equal(3, list.Count);
        Assert.Equal(1.5, list.GetPrimitive(0, 0.0));
        Assert.Equal("two", list.GetString(1));
        Assert.Equal(3, list.List(2).GetPrimitive(0, 0));

        // After Reset the count is zero both now and after a restart, so the emptied tree is what
        // is stored.
        SaveData.Reset();
        Assert.Equal(0, SaveData.Root.Count);
        NextRun();
        Assert.Equal(0, SaveData.Root.Count);
    }

    [Fact]
    public void SaveTypeInfoSetsAndGetsEachKindOfValueAcrossRuns()
    {
        FirstRun();
        var data = SaveData.Root.Dictionary("typed");
        data.Set("int", 42);
        data.Set("string", "text");
        data.Set<float?>("nullable", 2.5f);
        // Setting "gone" to a value and then to null must still read back as null after the
        // restart.
        data.Set<float?>("gone", 1f);
        data.Set<float?>("gone", null);
        data.Set<IEnumerable<string>>("words", new[] { "old", "old", "old" });
        // The second Set replaces the whole three-item list, so only "a" and "b" come back.
        data.Set<IEnumerable<string>>("words", new[] { "a", "b" });
        data.Set<IEnumerable<int?>>("holes", new int?[] { null, 2, null, 4 });
        data.Set("profile", new Profile { Name = "Ann", Level = 3 });
        SaveData.Save();

        NextRun();
        data = SaveData.Root.Dictionary("typed");
        Assert.Equal(42, data.Get<int>("int"));
        // An absent key returns the default passed in; without one, a string reads as "" and an
        // enumerable as empty, as checked below.
        Assert.Equal(5, data.Get("other", 5));
        Assert.Equal("text", data.Get<string>("string"));
        Assert.Equal("", data.Get<string>("no string"));
        Assert.Equal("fallback", data.Get("no string", "fallback"));
        Assert.Equal(2.5f, data.Get<float?>("nullable"));
        Assert.Null(data.Get<float?>("gone"));
        Assert.Equal(new[] { "a", "b" }, data.Get<IEnumerable<string>>("words"));
        Assert.Empty(data.Get<IEnumerable<string>>("no words"));
        Assert.Equal(new int?[] { null, 2, null, 4 }, data.Get<IEnumerable<int?>>("holes"));
        // Get<Profile> builds a new Profile from the stored entry, while Load below fills an
        // existing instance from the same entry.
        var made = data.Get<Profile>("profile");
        Assert.Equal(("Ann", 3), (made.Name, made.Level));
        var kept = new Profile();
        data.Load("profile", kept);
        Assert.Equal(("Ann", 3), (kept.Name, kept.Level));
    }

    [Fact]
    public void LoadingASaveListAgainKeepsItsItems()
    {
        FirstRun();
        var list = SaveData.Root.List("list");
        for (int i = 0; i < 5; i++)
            list.SetPrimitive(i, i);
        SaveData.Save();
        // Loading twice from the same saved data must keep exactly the five items, neither adding
        // to them nor dropping any.
        list.Load();
        list.Load();
        Assert.Equal(5, list.Count);
        Assert.Equal(4, list.GetPrimitive(4, 0));
    }

    [Fact]
    public void ATypeItCannotSaveIsReported()
    {
        FirstRun();
        // A Get of a type without save support throws InvalidOperationException and logs a line
        // naming that type; a Set of it throws NotSupportedException.
        Assert.Throws<InvalidOperationException>(() => SaveData.Root.Get<Unsaveable>("x"));
        Assert.Contains(Host.Log, l => l.Contains("No save type info found") && l.Contains(nameof(Unsaveable)));
        Assert.Throws<NotSupportedException>(() => SaveData.Root.Set("x", new Unsaveable()));
    }

    [Fact]
    public void HashesCombineDependsOnOrder()
    {
        Host.Reset();
        // Worked numbers: Combine(1, 2) is (17*31+1)*31+2 = 528*31+2 = 16370, while Combine(2, 1)
        // is 529*31+1 = 16400, so the order of the arguments changes the hash.
        Assert.Equal((17 * 31 + 1) * 31 + 2, Hashes.Combine(1, 2));
        Assert.NotEqual(Hashes.Combine(1, 2), Hashes.Combine(2, 1));
    }
}
