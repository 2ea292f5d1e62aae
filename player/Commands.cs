/*
 * The player's typed commands, one a line:
 *   frames N                      advance N frames of 1/60 s
 *   click NAME [K]                click the K-th (from 1) active object with that name
 *   drag X Y left|right|up|down   drag the block shown at grid cell X,Y one cell that way
 *   key KEYCODE                   press a key; it is held through the next "frames" command
 *   gui LABEL                     press the IMGUI button with that label
 *   focus on|off                  the application gains or loses focus
 *   screen                        print what is visible, and the sounds playing
 * Names match with or without the "(Clone)" that copies carry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.UI.Games.Grids;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Commands
    {
        /// <summary>
        /// Run writes every result and error message here.
        /// </summary>
        readonly TextWriter m_Output;
        /// <summary>
        /// Holds the keys pressed by key commands since the last frames command. They are released
        /// only after that command's frames have run, so each key is held through exactly those
        /// frames.
        /// </summary>
        readonly List<KeyCode> m_Held = new List<KeyCode>();

        public Commands(TextWriter output)
        {
            m_Output = output;
        }

        public void Run(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines that start with # do nothing.
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return;
            }
            try
            {
                switch (parts[0])
                {
                    case "frames":
                        Host.Frames(int.Parse(parts[1]));
                        // Releasing the keys after Frames, and not before, keeps them down while
                        // the frames run.
                        m_Held.ForEach(Host.ReleaseKey);
                        m_Held.Clear();
                        break;
                    case "click":
                        Host.Click(Find(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1));
                        break;
                    case "drag":
                        Drag(int.Parse(parts[1]), int.Parse(parts[2]), parts[3]);
                        break;
                    case "key":
                        // Key names match regardless of case; an unknown name throws
                        // ArgumentException, which is reported below.
                        var key = Enum.Parse<KeyCode>(parts[1], true);
                        Host.PressKey(key);
                        m_Held.Add(key);
                        break;
                    case "gui":
                        // The label is cut from the raw line after the four characters of "gui ",
                        // so a label with inner spaces stays whole. A bare "gui" throws
                        // ArgumentOutOfRangeException, which is an ArgumentException and is
                        // reported.
                        var label = line.Trim().Substring(4).Trim();
                        if (!Host.PressGui(label))
                        {
                            m_Output.WriteLine("no IMGUI button \"" + label + "\"");
                        }
                        break;
                    case "focus":
                        Host.Focus(parts[1] == "on");
                        break;
                    case "screen":
                        Screen();
                        break;
                    default:
                        m_Output.WriteLine("unknown command: " + parts[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                // Only these four kinds of exception become a one-line message and let the input
                // loop go on; any other kind leaves Run.
                m_Output.WriteLine("cannot " + line.Trim() + ": " + e.Message);
            }
        }

        static string BaseName(GameObject go)
        {
            // Seven is the length of "(Clone)", so "Block(Clone)" gives "Block".
            return go.name.EndsWith("(Clone)") ? go.name.Substring(0, go.name.Length - 7) : go.name;
        }

        /// <summary>The active objects with that name, in the order the hierarchy shows them.</summary>
        static List<GameObject> Active(string name)
        {
            // FindObjectsOfType returns only active objects, and GetComponentsInChildren without
            // its include-inactive flag skips inactive descendants. Only active objects are
            // gathered, each root followed by its own subtree.
            var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
            return roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
                .Where(go => go.name == name || BaseName(go) == name).ToList();
        }

        static bool Visible(GameObject go)
        {
            var group = go.GetComponent<CanvasGroup>();
            // Only the object's own CanvasGroup is checked, not the groups of its parents.
            return go.activeInHierarchy && (group == null || group.alpha > 0f);
        }

        static GameObject Find(string name, int index)
        {
            var found = Active(name);
            // K counts from 1, so 0 or a K past the end of the list throws ArgumentException. The
            // message names K only when it is above 1.
            if (index < 1 || index > found.Count)
            {
                throw new ArgumentException("no active object " + name + (index > 1 ? " " + index : ""));
            }
            return found[index - 1];
        }

        static string ClickName(GameObject go)
        {
            var same = Active(BaseName(go));
            // The number is added only when several active objects share the base name, as in
            // "Level 2", and click resolves that name through the same Active list.
            return same.Count > 1 ? BaseName(go) + " " + (same.IndexOf(go) + 1) : BaseName(go);
        }

        #region Board

        static GridUI Board { get { return UnityEngine.Object.FindObjectOfType<GridUI>(); } }

        static (int, int) Cell(GridUI grid, Vector2 anchoredPosition)
        {
            var size = grid.CellSize;
            // Flooring the anchored position over the cell size gives the cell: with 150 by 150
            // cells, (320, 10) lands in cell (2, 0).
            return (Mathf.FloorToInt(anchoredPosition.x / size.x), Mathf.FloorToInt(anchoredPosition.y / size.y));
        }

        /// <summary>The BlockUIs that show a block now, by the cell they stand in.</summary>
        static Dictionary<(int, int), BlockUI> Shown(GridUI grid)
        {
            var shown = new Dictionary<(int, int), BlockUI>();
            foreach (var block in grid.GetComponentsInChildren<BlockUI>())
            {
                // A BlockUI whose image is still disabled, as after Init and before its spawn
                // delay ends, is left out. If two blocks fall in one cell, the last one is kept.
                if (block.m_Image.enabled)
                {
                    shown[Cell(grid, ((RectTransform)block.transform).anchoredPosition)] = block;
                }
            }
            return shown;
        }

        static readonly Dictionary<string, Vector2> s_Directions = new Dictionary<string, Vector2>
        {
            { "left", Vector2.left }, { "right", Vector2.right }, { "up", Vector2.up }, { "down", Vector2.down }
        };

        void Drag(int x, int y, string direction)
        {
            var grid = Board;
            BlockUI block;
            if (grid == null || !Shown(grid).TryGetValue((x, y), out block))
            {
                throw new ArgumentException("no block shown at " + x + "," + y);
            }
            // The cell size in screen pixels is worked out the same way GridUI.OnBlockDrag works
            // it out, so this drag measures exactly one cell there.
            var cell = Vector2.Scale(grid.CellSize, grid.transform.lossyScale);
            Host.Drag(block.gameObject, Vector2.Scale(s_Directions[direction], cell));
        }

        void PrintBoard(GridUI grid, string indent)
        {
            var colors = OMPApp.Config.circleColors;
            var shown = Shown(grid);
            var size = ((RectTransform)grid.transform).rect.size;
            // CellSize is the rect over the grid's size, so dividing the rect by it gives back the
            // grid's width and height; rounding absorbs float error.
            int width = Mathf.RoundToInt(size.x / grid.CellSize.x), height = Mathf.RoundToInt(size.y / grid.CellSize.y);
            for (int y = height - 1; y >= 0; y--)
            {
                var row = new char[width];
                for (int x = 0; x < width; x++)
                {
                    BlockUI block;
                    // -2 marks an empty cell, and -1, from IndexOf, marks a colour that is not in
                    // circleColors. Colour 0 prints as A and colour 2 as C.
                    int index = shown.TryGetValue((x, y), out block) ? Array.IndexOf(colors, block.m_Image.color) : -2;
                    row[x] = index >= 0 ? (char)('A' + index) : index == -2 ? '.' : '?';
                }
                m_Output.WriteLine(indent + "  " + new string(row));
            }
            var arrow = grid.m_HintArrow;
            if (arrow != null && arrow.gameObject.activeInHierarchy)
            {
                var cell = Cell(grid, arrow.anchoredPosition);
                var names = new[] { "right", "up", "left", "down" };
                // The arrow's angle, read back as 0, 90, 180 or 270, picks right, up, left or
                // down, and % 4 folds 360 back to right. The line has the form of a drag command.
                m_Output.WriteLine(indent + "hint: drag " + cell.Item1 + " " + cell.Item2 + " " + names[Mathf.RoundToInt(arrow.localEulerAngles.z / 90f) % 4]);
            }
        }

        #endregion

        #region Screen

        void Screen()
        {
            m_Output.WriteLine("== " + App.Instance.State + (Time.timeScale != 1f ? " (time x" + Time.timeScale + ")" : ""));
            // Only the first Canvas found is listed. Its visible children are printed as screens,
            // and their visible children are printed recursively.
            foreach (Transform child in UnityEngine.Object.FindObjectOfType<Canvas>().transform)
            {
                if (Visible(child.gameObject))
                {
                    m_Output.WriteLine("<" + child.name + ">" + Stars(child));
                    foreach (Transform content in child)
                    {
                        if (Visible(content.gameObject))
                        {
                            Print(content, "  ");
                        }
                    }
                }
            }
            var playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name + (a.mute ? " (muted)" : ""));
            if (playing.Any())
            {
                m_Output.WriteLine("sound: " + string.Join(", ", playing));
            }
            if (Host.GuiButtons.Count > 0)
            {
                m_Output.WriteLine("IMGUI: " + string.Join(" | ", Host.GuiButtons));
            }
        }

        static string Plain(string text)
        {
            // Rich-text tags are stripped and line breaks become " / ", so bold Hi, a newline and
            // then there prints as "Hi / there".
            return Regex.Replace(text, "<[^>]+>", "").Replace("\n", " / ");
        }

        string Stars(Transform parent)
        {
            // Only direct children named Star count. A star prints as * when its colour equals
            // starColorOn, so on, on, off prints " stars **-".
            var stars = parent.GetComponentsInChildren<Image>().Where(i => i.transform.parent == parent && i.name == "Star").ToList();
            return stars.Count == 0 ? "" : " stars " + string.Concat(stars.Select(s => s.color == OMPApp.Config.starColorOn ? "*" : "-"));
        }

        void Print(Transform t, string indent)
        {
            var go = t.gameObject;
            var text = go.GetComponent<Text>();
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            var grid = go.GetComponent<GridUI>();
            // A button or toggle is printed on one line: its check state, the name that click
            // takes, all its non-empty texts, its stars and whether it can be used. Its children
            // are not printed separately.
            if (button != null || toggle != null)
            {
                var texts = go.GetComponentsInChildren<Text>().Where(x => x.enabled && x.text.Length > 0).Select(x => Plain(x.text));
                var state = toggle != null ? (toggle.isOn ? "[x] " : "[ ] ") : "";
                var locked = !(button ?? (Selectable)toggle).interactable ? " (not interactable)" : "";
                m_Output.WriteLine(indent + state + "[" + ClickName(go) + "] " + string.Join(" | ", texts) + Stars(t) + locked);
                return;
            }
            // A board is printed as a grid of letters, not as its block objects.
            if (grid != null)
            {
                m_Output.WriteLine(indent + "board:");
                PrintBoard(grid, indent);
                return;
            }
            if (text != null && text.enabled && text.text.Length > 0)
            {
                m_Output.WriteLine(indent + "\"" + Plain(text.text) + "\"");
            }
            var stars = Stars(t);
            if (stars.Length > 0)
            {
                m_Output.WriteLine(indent + stars.Trim());
            }
            foreach (Transform child in t)
            {
                // Star images are skipped because the stars line already shows them.
                if (Visible(child.gameObject) && child.name != "Star")
                {
                    Print(child, indent + "  ");
                }
            }
        }

        #endregion
    }
}
