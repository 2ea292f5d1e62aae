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
    var i = input.ToLower();
    foreach (var word in Instance.words)
    {
      var w = word.ToLower();
      if(wholeWordsOnly)
      {
        // Whole-word mode splits only on spaces, so "bad!" does not match the word "bad"; the
        // input is split again for every listed word.
        var contents = i.Split(' ');
        foreach (var content in contents)
        {
          if(content == w)
            return true;
        }
      }
      else
      {
        if(i.Contains(w)) // Substring contains
          return true;
      }
    }

    return false;
  }
}
