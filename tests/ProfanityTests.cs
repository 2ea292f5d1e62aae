/*
 * Checks that listed words are found regardless of case and, when only whole words count, that
 * matches inside longer words or next to punctuation are not reported.
 */
using UnityEngine;
using Xunit;

public class ProfanityTests
{
    [Theory]
    [InlineData("What a CRAP level", false, true)]
    [InlineData("bypass", false, true)]
    [InlineData("bypass", true, false)]
    [InlineData("damn it", true, true)]
    [InlineData("damn!", true, false)]
    [InlineData("Juicy Blocks", false, false)]
    public void CheckFindsListedWords(string input, bool wholeWordsOnly, bool expected)
    {
        Host.Reset();
        Assert.Equal(expected, Profanity.Check(input, wholeWordsOnly));
    }
}
