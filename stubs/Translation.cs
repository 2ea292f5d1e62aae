/*
 * A plain stand-in for the machine translation service that TranslationProcessor uses (global
 * namespace, TranslationService.Translate). No translation server can be had, so it cannot
 * translate: it answers at once with the text unchanged for "en", otherwise "[code] text".
 */
using System;

public static class TranslationService
{
    public static void Translate(string languageCode, string text, Action<string> onResult)
    {
        onResult(languageCode == "en" ? text : string.Format("[{0}] {1}", languageCode, text));
    }
}
