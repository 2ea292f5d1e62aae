/*
 * Stateless extension helpers for text, numbers, collections, UnityEvents, GameObjects, transforms
 * and motion. The text helpers write numbers as English words, colour tags, minutes and seconds,
 * and spaced names, and Parse turns strings into enums or convertible types, as JsonUtilityArrays
 * does for keys and values. Wobble chains rotation steps in a repeating Sequencer sequence that
 * kills itself once the transform is gone, and SlideIn offsets a rect by the screen size and
 * tweens it back with TweenPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace SYLELIX
{
    public static class Util
    {
        #region Text
        static readonly string[] s_units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        static readonly string[] s_tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        static readonly int[] s_scales = { 1000000000, 1000000, 1000, 100 };
        static readonly string[] s_scaleNames = { "Billion", "Million", "Thousand", "Hundred" };

        /// <summary>
        /// The number in English words, each capitalised: 21 gives "Twenty One", 105 "One Hundred Five".
        /// </summary>
        public static string NumberToText(this int number)
        {
            // Widening to long before negating keeps int.MinValue from overflowing, since
            // 2147483648 does not fit in an int.
            if (number < 0) return "Minus " + NumberToText(-(long)number);
            return NumberToText((long)number);
        }

        static string NumberToText(long number)
        {
            if (number < 20) return s_units[number];
            // For 20 to 99 the tens word stands alone when the units digit is 0, e.g. 40 gives
            // Forty and 47 gives Forty Seven.
            if (number < 100) return s_tens[number / 10] + (number % 10 > 0 ? " " + s_units[number % 10] : "");
            // The loop finds the largest scale not above the number, e.g. 1234 stops at 1000 and
            // gives One Thousand plus the words for 234; the scales end at 100, so for any number
            // from 100 up it stops.
            int scale = 0;
            while (number < s_scales[scale]) scale++;
            long rest = number % s_scales[scale];
            return NumberToText(number / s_scales[scale]) + " " + s_scaleNames[scale] + (rest > 0 ? " " + NumberToText(rest) : "");
        }

        /// <summary>
        /// Wraps the text in a rich-text colour tag, e.g. &lt;color=#FF0000FF&gt;text&lt;/color&gt;.
        /// </summary>
        public static string SetColor(this string text, Color color)
        {
            return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a), text);
        }

        static int ToByte(float channel)
        {
            // Each channel is scaled to 0-255, rounded and clamped, so 1 gives FF and values above
            // 1 still give FF.
            return Mathf.Clamp(Mathf.RoundToInt(channel * 255f), 0, 255);
        }

        /// <summary>
        /// Seconds as minutes and seconds, e.g. 75 gives "1:15".
        /// </summary>
        public static string TimeStringMS(int seconds)
        {
            // Minutes are not wrapped into hours: 3600 gives 60:00.
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// An identifier as spaced words: "resetData" and "reset_data" give "Reset Data".
        /// </summary>
        public static string PrettyName(string name)
        {
            // A space goes only between a lowercase letter or digit and a following capital, so a
            // run of capitals such as HTTPServer stays whole; spaces are then collapsed and
            // trimmed, and each word's first lowercase letter is capitalised.
            var spaced = Regex.Replace(name.Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])", " ");
            spaced = Regex.Replace(spaced, " +", " ").Trim();
            return Regex.Replace(spaced, "(^| )\\p{Ll}", m => m.Value.ToUpper());
        }

        public static T Parse<T>(this string value)
        {
            return (T)Parse(value, typeof(T));
        }

        public static object Parse(string value, Type type)
        {
            // Enums go through Enum.Parse and other types through Convert.ChangeType, which uses
            // the current culture, so number formats follow it; text that does not fit the type
            // throws.
            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type);
        }
        #endregion

        #region Numbers
        public static float Round(this float value, int digits)
        {
            // The float is widened to double, and Math.Round sends exact midpoints to the even
            // digit.
            return (float)Math.Round(value, digits);
        }

        /// <summary>
        /// The nearest multiple of step.
        /// </summary>
        public static int RoundBy(this int value, int step)
        {
            // Mathf.RoundToInt sends halves to the even integer, so 17 by 5 gives 15, 18 by 5
            // gives 20, and 25 by 10 gives 20.
            return Mathf.RoundToInt((float)value / step) * step;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
        #endregion

        #region Collections
        public static bool HasIndex(this ICollection collection, int index)
        {
            return collection != null && index >= 0 && index < collection.Count;
        }

        public static T GetRandom<T>(this IList<T> list)
        {
            // Random.Range with int bounds excludes the upper one, so every index can come out; an
            // empty list gives default instead of throwing.
            return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
        }

        public static void ShuffleInPlace<T>(this IList<T> list)
        {
            // Fisher–Yates: working down from the end, each slot swaps with a random slot at or
            // before it, itself included, so every order is equally likely when Random.Range is
            // uniform.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        public static T Last<T>(this IList<T> list)
        {
            return list.Count > 0 ? list[list.Count - 1] : default(T);
        }

        public static T RemoveFirst<T>(this List<T> list)
        {
            // There is no empty check, so an empty list throws here; removing index 0 also shifts
            // every later item down.
            T item = list[0];
            list.RemoveAt(0);
            return item;
        }

        public static T RemoveLast<T>(this List<T> list)
        {
            T item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return item;
        }

        public static void AddDistinct<T>(this List<T> list, T item)
        {
            if (!list.Contains(item)) list.Add(item);
        }

        public static void SetAsLast<T>(this List<T> list, T item)
        {
            // Moves the first occurrence of item to the end, or appends item when it is absent.
            list.Remove(item);
            list.Add(item);
        }

        public static void RemoveDestroyedObjects<T>(this List<T> list) where T : UnityEngine.Object
        {
            // Unity's == treats destroyed objects as null, so this also drops entries whose C#
            // references remain after destruction.
            list.RemoveAll(o => o == null);
        }

        public static V Get<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            V value;
            return dictionary.TryGetValue(key, out value) ? value : default(V);
        }
        #endregion

        #region Events
        public static void AddListener(this UnityEvent unityEvent, Action action)
        {
            if (action != null)
            {
                // action.Invoke wraps the Action as a UnityAction; a null action adds nothing.
                unityEvent.AddListener(action.Invoke);
            }
        }

        /// <summary>
        /// Replaces the runtime listeners with action (none when it is null).
        /// </summary>
        public static void SetListener(this UnityEvent unityEvent, Action action)
        {
            unityEvent.RemoveAllListeners();
            // This resolves to the Action overload above, so a null action leaves no runtime
            // listeners; RemoveAllListeners keeps listeners set in the Inspector.
            unityEvent.AddListener(action);
        }
        #endregion

        #region Objects
        public static bool IsDestroyed(UnityEngine.Object obj)
        {
            // Unity's == reports destroyed objects as null, so this is true for both null and
            // destroyed objects.
            return obj == null;
        }

        /// <summary>
        /// Copies a template into parent and activates the copy, so hidden templates give visible copies.
        /// </summary>
        public static T Clone<T>(this T original, Transform parent, bool worldPositionStays = false) where T : Component
        {
            // With worldPositionStays false the copy keeps the template's local position, rotation
            // and scale relative to parent.
            T clone = UnityEngine.Object.Instantiate(original, parent, worldPositionStays);
            clone.gameObject.SetActive(true);
            return clone;
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// The T on the child called name, made (with a RectTransform under a RectTransform) when missing.
        /// </summary>
        public static T GetOrAddComponentAsChild<T>(this GameObject gameObject, string name) where T : Component
        {
            // Transform.Find also accepts a slash-separated path, and it searches only under this
            // transform.
            Transform child = gameObject.transform.Find(name);
            if (child == null)
            {
                child = gameObject.transform is RectTransform ? new GameObject(name, typeof(RectTransform)).transform : new GameObject(name).transform;
                child.ReparentAndReset(gameObject.transform);
            }
            return child.gameObject.GetOrAddComponent<T>();
        }
        #endregion

        #region Transforms
        public static void Reparent(this Transform transform, Transform parent, bool worldPositionStays)
        {
            transform.SetParent(parent, worldPositionStays);
        }

        public static void ReparentAndReset(this Transform transform, Transform parent)
        {
            // Parenting with worldPositionStays false comes before the reset, so the zeroed values
            // are local to the new parent.
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static List<Transform> GetChildren(this Transform transform)
        {
            var children = new List<Transform>();
            // Children are copied into a new list, so the results can be reparented or destroyed
            // while looping over them.
            foreach (Transform child in transform)
            {
                children.Add(child);
            }
            return children;
        }

        public static Vector2 ToV2(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static Vector3[] WorldCorners(this RectTransform rectTransform)
        {
            var corners = new Vector3[4];
            // Corners come bottom-left, top-left, top-right, bottom-right, in world space.
            rectTransform.GetWorldCorners(corners);
            return corners;
        }

        public static void SetAnchor(this RectTransform rectTransform, AnchorPreset preset)
        {
            switch (preset)
            {
                // Anchors span the whole parent and offsets are zeroed, so the rect fills its
                // parent exactly.
                case AnchorPreset.StretchAll:
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;
                    rectTransform.offsetMin = Vector2.zero;
                    rectTransform.offsetMax = Vector2.zero;
                    break;
            }
        }

        public static void DrawOutline(RectTransform rectTransform, Color color)
        {
            var corners = rectTransform.WorldCorners();
            Gizmos.color = color;
            for (int i = 0; i < 4; i++)
            {
                // Each corner joins the next, and (i + 1) % 4 closes the outline from the fourth
                // corner back to the first.
                Gizmos.DrawLine(corners[i], corners[(i + 1) % 4]);
            }
        }
        #endregion

        #region Motion
        /// <summary>
        /// Rocks the transform's z rotation to +angle and -angle count times, holding each for
        /// duration, then back to 0; repeats every interval until killed.
        /// </summary>
        public static TSequence Wobble(this Transform transform, float duration, float angle, int count, float interval)
        {
            TSequence seq = Sequencer.Sequence();
            // E.g. count 2 appends +angle, -angle, +angle, -angle and then the final 0 step, while
            // count 0 leaves only that step.
            for (int i = 0; i < count; i++)
            {
                seq.Append(() => RotateZ(seq, transform, angle), duration)
                   .Append(() => RotateZ(seq, transform, -angle), duration);
            }
            return seq.Append(() => RotateZ(seq, transform, 0f)).Repeat(interval);
        }

        static void RotateZ(TSequence seq, Transform transform, float angle)
        {
            // Unity's == null also catches a destroyed transform, and the sequence is killed
            // instead of touching it.
            if (transform == null)
            {
                seq.Kill();
                return;
            }
            var euler = transform.localEulerAngles;
            euler.z = angle;
            transform.localEulerAngles = euler;
        }

        /// <summary>
        /// Moves the rect off the screen on the given side and, after delay, slides it back to
        /// where it was (or to where its running TweenPosition was taking it) over duration.
        /// </summary>
        public static void SlideIn(this RectTransform rectTransform, UITransition side, float delay, float duration)
        {
            var running = rectTransform.GetComponent<TweenPosition>();
            Vector3 target = running != null && running.enabled ? running.to : (Vector3)rectTransform.anchoredPosition;
            var size = UI.ScreenSize;
            // The offset is a full screen size, e.g. Right on a 1080-wide screen starts 1080 to
            // the right of the target; None, Fade and FadeLayer give no offset, so the rect tweens
            // in place.
            float x = side == UITransition.Right ? size.x : (side == UITransition.Left ? -size.x : 0);
            float y = side == UITransition.Top ? size.y : (side == UITransition.Bottom ? -size.y : 0);
            rectTransform.anchoredPosition = target + new Vector3(x, y);
            // The start position is set before Begin because Begin reads it as from, and delay is
            // set after Begin because Play resets it to 0.
            TweenPosition.Begin(rectTransform.gameObject, duration, target).delay = delay;
        }
        #endregion
    }
}
