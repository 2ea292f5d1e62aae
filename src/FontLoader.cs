/*
 * For each listed font, adds a transparent child Text that shows the font's name, which loads
 * every font when the component starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FontLoader : MonoBehaviour {
    public List<Font> Fonts = new List<Font>();

    void Start() {
        foreach (var font in Fonts) {
            var text = SYLELIX.Util.GetOrAddComponentAsChild<Text>(gameObject, font.name);
            text.font = font;
            text.text = font.name;
            text.color = Color.clear;
        }
    }
}
