/*
 * Tests the SimpleJSON parser and writers. JSON.Parse builds a tree of nodes whose Tag gives each
 * value's kind. ToString writes the tree back compact, or indented when given a width, and
 * Serialize writes a tagged binary form. Every test resets Host first. Malformed text must throw
 * FormatException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SimpleJsonTests
{
    [Fact]
    public void ParseReadsEveryKindOfValueAndWritesItBackCompact()
    {
        Host.Reset();
        var node = JSON.Parse(" { \"s\" : \"q\\\"b\\\\s\\/\\n\\t\\u0041\\u0001\", \"n\":-1.5e2,\"i\":3, \"t\":true,\"f\":false,\"z\":null,\n\"a\":[1, {\"k\":[]}],\"e\":{} } ");

        Assert.Equal(JSONNodeType.Object, node.Tag);
        Assert.Equal(new[] { JSONNodeType.String, JSONNodeType.Number, JSONNodeType.Number, JSONNodeType.Bool, JSONNodeType.Bool, JSONNodeType.Null, JSONNodeType.Array, JSONNodeType.Object },
            node.Children.Select(c => c.Tag));
        Assert.Equal(2, node["a"].Count);
        Assert.Equal(JSONNodeType.Array, node["a"][1]["k"].Tag);
        Assert.Equal("{\"s\":\"q\\\"b\\\\s/\\n\\tA\\u0001\",\"n\":-150,\"i\":3,\"t\":true,\"f\":false,\"z\":null,\"a\":[1,{\"k\":[]}],\"e\":{}}",
            node.ToString());
    }

    [Theory]
    [InlineData("")]
    [InlineData("{")]
    [InlineData("{\"a\" 1}")]
    [InlineData("{\"a\":1")]
    [InlineData("[1,]")]
    [InlineData("\"abc")]
    [InlineData("\"\\u12\"")]
    [InlineData("1 2")]
    public void ParseRejectsMalformedText(string text)
    {
        Host.Reset();
        Assert.Throws<FormatException>(() => JSON.Parse(text));
    }

    [Fact]
    public void ObjectReadsAndWritesByKeyAndIndex()
    {
        Host.Reset();
        var obj = (JSONObject)JSON.Parse("{\"x\":1,\"y\":2}");
        Assert.Equal("2", obj["y"].ToString());
        Assert.Equal("1", obj[0].ToString());
        // Reading an index past the end gives null, and assigning there is ignored. Assigning null
        // by key stores a JSON null, and a new key is appended at the end.
        Assert.Null(obj[2]);
        obj[0] = new JSONString("one");
        obj[2] = new JSONString("ignored");
        obj["y"] = null;
        obj["x2"] = new JSONBool(true);
        Assert.Equal("{\"x\":\"one\",\"y\":null,\"x2\":true}", obj.ToString());

        // Reading a missing key gives a None node that writes as "null" and is not added, so the
        // count stays 3. Assigning into it, even through a nested key, builds objects and attaches
        // it to the parent under "m".
        var missing = obj["m"];
        Assert.Equal(JSONNodeType.None, missing.Tag);
        Assert.Equal("null", missing.ToString());
        Assert.Equal(3, obj.Count);
        missing["n"]["p"] = new JSONNumber(1);
        missing["q"] = new JSONNumber(2);
        Assert.Equal("{\"n\":{\"p\":1},\"q\":2}", obj["m"].ToString());
        Assert.Equal("{\"p\":1}", missing["n"].ToString());
    }

    [Fact]
    public void ObjectAddsRemovesAndEnumeratesItsEntries()
    {
        Host.Reset();
        var obj = new JSONObject();
        var a = new JSONNumber(1);
        var b = new JSONNumber(2);
        obj.Add("a", new JSONNumber(0));
        // Adding an existing key replaces its value in place. An empty or null key gets a new Guid
        // key each time, and a null node is stored as JSON null. That leaves four entries: "a",
        // two Guid keys and "c".
        obj.Add("a", a);
        obj.Add("", b);
        obj.Add(null, null);
        obj.Add("c", new JSONNumber(3));
        Assert.Equal(4, obj.Count);
        var keys = obj.Cast<KeyValuePair<string, JSONNode>>().Select(p => p.Key).ToList();
        Assert.Equal("a", keys[0]);
        Assert.True(Guid.TryParse(keys[1], out _));
        Assert.NotEqual(keys[1], keys[2]);
        Assert.Same(b, obj.Children.ElementAt(1));
        Assert.Equal(JSONNodeType.Null, obj[2].Tag);

        // Remove by key returns the removed node or null. Remove by node matches the same
        // instance, so an equal new number is not found. Remove by index returns that node; after
        // "a", b and index 0 are gone, only "c" is left, so index 1 gives null.
        Assert.Same(a, obj.Remove("a"));
        Assert.Null(obj.Remove("a"));
        Assert.Same(b, obj.Remove(b));
        Assert.Null(obj.Remove(new JSONNumber(2)));
        Assert.Equal(JSONNodeType.Null, obj.Remove(0).Tag);
        Assert.Null(obj.Remove(1));
        Assert.Equal("{\"c\":3}", obj.ToString());
    }

    [Fact]
    public void ToStringIndentsUnlessInline()
    {
        Host.Reset();
        var obj = (JSONObject)JSON.Parse("{\"a\":1,\"b\":[2,{\"c\":null}],\"d\":{\"e\":[3]}}");
        // ToString(n) indents each level by n spaces, puts " : " between key and value and gives
        // each item its own line, while an object marked inline is written compact.
        Assert.Equal("{\n  \"a\" : 1,\n  \"b\" : [\n    2,\n    {\n      \"c\" : null\n    }\n  ],\n  \"d\" : {\n    \"e\" : [\n      3\n    ]\n  }\n}",
            obj.ToString(2).Replace(Environment.NewLine, "\n"));
        ((JSONObject)obj["d"]).inline = true;
        Assert.Equal("{\n \"a\" : 1,\n \"b\" : [\n  2,\n  {\n   \"c\" : null\n  }\n ],\n \"d\" : {\"e\":[3]}\n}",
            obj.ToString(1).Replace(Environment.NewLine, "\n"));
    }

    [Fact]
    public void SerializeWritesTheTaggedBinaryForm()
    {
        Host.Reset();
        var stream = new MemoryStream();
        JSON.Parse("{\"a\":1,\"b\":\"x\",\"c\":[true,null]}").Serialize(new BinaryWriter(stream));
        // The expected bytes are compared whole, so any change to the binary layout fails this
        // test.
        Assert.Equal(new byte[] {
            2, 3, 0, 0, 0,
            1, (byte)'a', 4, 0, 0, 0, 0, 0, 0, 0xF0, 0x3F,
            1, (byte)'b', 3, 1, (byte)'x',
            1, (byte)'c', 1, 2, 0, 0, 0, 5, 1, 6 }, stream.ToArray());
    }
}
