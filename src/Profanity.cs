/*
 * Loads a newline-separated word list from the ProfanityWordList text resource when the singleton
 * initializes. Check lowercases both the input and each listed word, and returns true at the first
 * word found.
 */
using UnityEngine;
using SYLELIX;

/// <summary>
/// This defines the word list to protect the user from profanity in game
/// Use this in PlayerName input, Billing account input etc. to block all profane words
/// </summary>
public class Profanity : Singleton<Profanity>
{
  string[] words;

  protected override void OnInitialize ()
  {
    var data = Resources.Load<TextAsset>(@"ProfanityWordList");
    words = data.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
  }

  public static bool Check(string input, bool wholeWordsOnly = false)
  {
    var lowerInput = input.ToLower();
    foreach (var word in Instance.words)
    {
      var lowerWord = word.ToLower();
      if(wholeWordsOnly)
      {
        // Whole-word mode splits only on spaces, so "bad!" does not match the word "bad"; the
        // input is split again for every listed word.
        var contents = lowerInput.Split(' ');
        foreach (var content in contents)
        {
          if(content == lowerWord)
            return true;
        }
      }
      else
      {
        if(lowerInput.Contains(lowerWord)) // Substring contains
          return true;
      }
    }

    return false;
  }
}
