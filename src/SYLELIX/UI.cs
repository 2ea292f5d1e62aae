/*
 * Shows and hides view objects on a canvas, grouping them into named layers, keeping a history
 * list shared by all layers, and running one transition at a time. The static entry points forward
 * to the singleton instance, and every show, hide and back request ends in hideAndShow.
 * hideAndShow either starts a transition at once or, while m_isBusy is set, queues a Task that
 * Update replays later. A transition hides the outgoing view, optionally waits transitionDelay,
 * then shows the incoming view with ResetBusy as its completion callback. Each UILayer keeps an
 * ordered list whose last entry is its current view, plus a lookup keyed by the component's full
 * type name.
 */
using SYLELIX;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SYLELIX
{
    public class UI : SingletonMono<UI>
    {
        #region Inspector

        /// <summary>
        /// When unset, Calibrate fills this from this GameObject's Canvas, or else from the first
        /// Canvas found in the scene.
        /// </summary>
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        public UITransition transitionIn;

        [SerializeField]
        public UITransition transitionOut;

        [SerializeField]
        public float transitionDuration;

        /// <summary>
        /// Seconds hideAndShow waits between the outgoing view's hide completing and the incoming
        /// view's show starting; zero or less shows directly from the hide callback.
        /// </summary>
        [SerializeField]
        public float transitionDelay;

        [SerializeField]
        public Easings.Functions transitionEaseIn = Easings.Functions.QuadraticEaseInOut;

        [SerializeField]
        public Easings.Functions transitionEaseOut = Easings.Functions.QuadraticEaseInOut;

        [SerializeField]
        public bool crossTransition;

        /// <summary>
        /// Used as showPrevious by the Hide overloads that take no such argument.
        /// </summary>
        [SerializeField]
        public bool showPreviousOnHide = true;

        /// <summary>
        /// When false, a view hidden by a show or back transition is removed from its layer and
        /// from history, so Back cannot return to it.
        /// </summary>
        [SerializeField]
        public bool enableHistory = true;

        [SerializeField]
        public bool enableResourceLoad;

        /// <summary>
        /// Caps both the global history and each layer's list; once either exceeds it, its oldest
        /// entry (index 0) is dropped, so with 3 a fourth view evicts the first.
        /// </summary>
        [SerializeField]
        public int maxHistory = 3;

        /// <summary>
        /// Ordered oldest to newest across all layers; BackAny acts on its last entry.
        /// </summary>
        [SerializeField]
        private List<UIView> history = new List<UIView>();

        [SerializeField]
        public RectTransform backgroundLayer;

        [SerializeField]
        public RectTransform foregroundLayer;

        [SerializeField, HideInInspector]
        CanvasScaler canvasScaler;

        /// <summary>
        /// Set when a transition starts and cleared only by ResetBusy, which is passed as the show
        /// completion or called when there is nothing to show.
        /// </summary>
        bool m_isBusy;

        #endregion Inspector

        /// <summary>
        /// Mirrors layerDictionary's values in creation order, so the layers can be serialized and
        /// shown in the inspector; GetLayer adds to both.
        /// </summary>
        [SerializeField]
        private List<UILayer> layers = new List<UILayer>();

        private Dictionary<string, UILayer> layerDictionary = new Dictionary<string, UILayer>();

        /// <summary>
        /// Background and foreground overlays start transparent; SetBackgroundLayer and
        /// SetForegroundLayer fade them later.
        /// </summary>
        protected override void OnInitialize()
        {
            Calibrate();

            if (backgroundLayer != null)
            {
                UIFader
                    .Begin(backgroundLayer)
                    .SetVisible(false);
            }

            if (foregroundLayer != null)
            {
                UIFader
                    .Begin(foregroundLayer)
                    .SetVisible(false);
            }
        }

        RectTransform cachedRectTransform;
        public RectTransform canvasRectTransform
        {
            get
            {
                if (cachedRectTransform == null)
                {
                    cachedRectTransform = canvas.GetComponent<RectTransform>();
                }
                return cachedRectTransform;
            }
        }

        public static Vector3 MouseCanvasPosition { get { return Instance.mouseCanvasPosition(); } }

        /// <summary>
        /// With a world camera, the screen mouse point is converted to canvas-local coordinates and
        /// then to world space; without one, the raw screen pixel position is returned.
        /// </summary>
        Vector3 mouseCanvasPosition()
        {
            if (canvas.worldCamera != null)
            {
                Vector2 localMousePosition;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, Input.mousePosition, canvas.worldCamera, out localMousePosition);

                return canvas.transform.TransformPoint(localMousePosition);
            }

            return Input.mousePosition;
        }

        enum TaskType
        {
            Show,
            Hide,
            Refresh,
        }

        /// <summary>
        /// Arguments of a hideAndShow call that arrived while another transition was running.
        /// </summary>
        struct Task
        {
            public UIView objectToHide;
            public UIView objectToShow;
            public string layer;
            public bool removeOnHide;
            public bool showPrevious;
        }

        List<Task> tasks = new List<Task>();

        void Update()
        {
            // Tasks are inserted at index 0 and taken from the end, so deferred requests replay in
            // arrival order, one per frame while idle.
            if (!m_isBusy && tasks.Count > 0)
            {
                var task = Util.RemoveLast(tasks);
                hideAndShow(task.objectToHide, task.objectToShow, task.layer, task.removeOnHide, task.showPrevious);
            }
        }

        #region Handle Inspector

        /// <summary>
        /// Keeps the canvas references filled in the editor outside play mode.
        /// </summary>
        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
            {
                Calibrate();
            }
        }

        void Calibrate()
        {
            if (canvas == null)
            {
                canvas = gameObject.GetComponent<Canvas>();
            }

            if (canvas == null)
            {
                canvas = FindObjectOfType<Canvas>();
            }

            if (canvasScaler == null && canvas != null)
            {
                canvasScaler = canvas.GetComponent<CanvasScaler>();
            }
        }

        #endregion Handle Inspector

        #region --STATIC METHODS--
        public static Canvas Canvas { get { return Instance.canvas; } }
        /// <summary>
        /// Size of the canvas root RectTransform, taken from its sizeDelta.
        /// </summary>
        public static Vector2 ScreenSize { get { return Instance.canvasRectTransform.sizeDelta; } }

        /// <summary>
        /// Returns null when get&lt;T&gt; finds no component of type T.
        /// </summary>
        public static T Show<T>(string layer = null, bool clearLayer = false) where T : UnityEngine.Component
        {
            return Instance.show<T>(layer, clearLayer);
        }

        public static void Hide<T>() where T : UnityEngine.Component
        {
            Instance.hide<T>(Instance.showPreviousOnHide);
        }

        public static void Hide<T>(bool showPrevious) where T : UnityEngine.Component
        {
            Instance.hide<T>(showPrevious);
        }

        public static T Get<T>(string layer = null) where T : UnityEngine.Component
        {
            return Instance.get<T>(layer);
        }

        public static T Clone<T>() where T : UnityEngine.Component
        {
            return Instance.clone<T>();
        }

        public static void Back(GameObject obj)
        {
            // Goes back within the layer the view was last shown in.
            Instance.back(UIView.Begin(obj).layer);
        }

        public static void Back(string layer = null)
        {
            Instance.back(layer);
        }

        public static void BackAny()
        {
            Instance.backAny();
        }

        public static UIView Show(GameObject obj, string layer = null, bool clearLayer = false)
        {
            return Instance.showObject(obj, layer, clearLayer);
        }

        public static void Hide(GameObject obj)
        {
            Instance.hideObject(obj, Instance.showPreviousOnHide);
        }

        public static void Hide(GameObject obj, bool showPrevious)
        {
            Instance.hideObject(obj, showPrevious);
        }

        public static void Clear(string layer = null)
        {
            Instance.clear(layer);
        }

        #endregion Static Methods

        void clear(string layer = null)
        {
            // Walks backwards because onHide with removal deletes entries from this same list;
            // each view is hidden at once, outside the busy queue.
            var list = GetLayer(layer).list;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var view = list[i];
                onHide(view, true);
            }
        }

        public void ShowObject(GameObject obj, bool clearLayer = false) { showObject(obj, null, clearLayer); }

        public void HideObject(GameObject obj, bool showPrevious = true) { hideObject(obj, showPrevious); }

        UIView showObject(GameObject obj, string layer, bool clearLayer)
        {
            var view = UIView.Begin(obj);
            // Clearing first empties the layer, so the hide half of the transition then has no
            // current view to hide.
            if (clearLayer) { clear(layer); }
            hideCurrentAndShow(view, layer);

            return view;
        }

        void hideObject(GameObject obj, bool showPrev)
        {
            var view = UIView.Begin(obj);
            // With showPrev the view is hidden and a remaining view of its layer is shown; without
            // it the view is only hidden and removed.
            if (showPrev) { hideAndShowPrevious(view, view.layer); }
            else { hide(view, view.layer); }
        }

        void hide<T>(bool showPrevious = true) where T : UnityEngine.Component
        {
            var view = GetViewAnyLayer<T>();
            if (view != null) { hideObject(view.gameObject, showPrevious); }
        }

        T show<T>(string layer, bool clearLayer) where T : UnityEngine.Component
        {
            var obj = get<T>(layer);
            if (obj == null) { return null; }
            var view = UIView.Begin(obj.gameObject);
            // Keys the view by T's full type name, so the layer lookup and GetViewAnyLayer find it
            // again by type.
            view.key = GetKey<T>();
            if (clearLayer) { clear(layer); }
            hideCurrentAndShow(view, layer);

            return obj;
        }

        void ResetBusy() { m_isBusy = false; }

        void hideAndShow(UIView objectToHide, UIView objectToShow, string layer, bool removeOnHide = false, bool showPrevious = false)
        {
            // In this mode the outgoing view is whatever is current in the layer when the call
            // runs, and its removal depends only on enableHistory, overriding the argument.
            if (showPrevious)
            {
                var current = GetCurrent(layer);
                removeOnHide = !enableHistory;
                objectToHide = current;
            }

            // Showing the view that is already current, or two nulls, does nothing and leaves
            // m_isBusy untouched.
            if (objectToHide == objectToShow)
            {
                return;
            }

            if (m_isBusy)
            {
                // The Task keeps showPrevious, so a replayed request resolves the current view
                // again at replay time.
                tasks.Insert(0, new Task
                {
                    objectToHide = objectToHide,
                    objectToShow = objectToShow,
                    layer = layer,
                    removeOnHide = removeOnHide,
                    showPrevious = showPrevious
                });
                return;
            }

            m_isBusy = true;

            System.Action doShow = () =>
            {
                if (objectToShow != null)
                {
                    onShow(objectToShow, layer, ResetBusy);
                }
                else
                {
                    ResetBusy();
                }
            };

            if (objectToHide != null)
            {
                // The show step is chained to the hide completion, so both halves of one
                // transition never overlap.
                onHide(objectToHide, removeOnHide, transitionDelay > 0 ? () =>
                {
                    Sequencer.Sequence().Wait(transitionDelay).Append(doShow);
                } : doShow);
            }
            else
            {
                doShow();
            }
        }

        void hideCurrentAndShow(UIView view, string layer)
        {
            // showPrevious true here makes hideAndShow hide the layer's current view before
            // showing the new one.
            hideAndShow(null, view, layer, false, true);
        }

        void hideAndShowPrevious(UIView view, string layer)
        {
            // With view null or equal to current, current is hidden and previous shown. With view
            // not current, view is hidden and current shown again: for list [A, B] and view A, A
            // is hidden and B re-shown.
            var current = GetCurrent(layer);
            var previous = GetPrevious(layer);

            hideAndShow(view != null ? view : current, view != null && view != current ? current : previous, layer, true);
        }

        void show(UIView view, string layer)
        {
            // Shows without hiding anything; the view is marked for removal only in the sense of
            // the flag, since there is no outgoing view.
            hideAndShow(null, view, layer, !enableHistory);
        }

        void hide(UIView view, string layer)
        {
            // With nothing to show, the busy flag is cleared directly once the hide step hands
            // over.
            hideAndShow(view, null, layer, true);
        }

        void backAny()
        {
            // Most recently shown view across all layers; nothing happens when history is empty.
            var last = Util.Last(history);
            if (last != null)
            {
                hideAndShowPrevious(last, last.layer);
            }
        }

        void back(string layer)
        {
            hideAndShowPrevious(null, layer);
        }

        public void SetForegroundLayer(bool isVisible, float duration, System.Action OnComplete = null, bool reset = false)
        {
            SetLayerVisible(foregroundLayer, isVisible, duration, OnComplete, reset);
        }

        public void SetBackgroundLayer(bool isVisible, float duration, System.Action OnComplete = null, bool reset = false)
        {
            SetLayerVisible(backgroundLayer, isVisible, duration, OnComplete, reset);
        }

        void SetLayerVisible(RectTransform layer, bool isVisible, float duration, System.Action OnComplete, bool reset)
        {
            if (layer != null)
            {
                var fader = UIFader.Begin(layer);
                // Moving the overlay to the last sibling draws it above the other canvas children
                // before the fade starts.
                layer.transform.SetAsLastSibling();

                if (isVisible)
                {
                    fader.FadeIn(duration, OnComplete, reset);
                }
                else
                {
                    fader.FadeOut(duration, OnComplete, reset);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Adding moves the view to the end of its layer list, making it current, and records the
        /// resolved layer name on the view for later Back and Hide calls.
        /// </summary>
        void onShow(UIView view, string layer, Action onComplete = null)
        {
            if (view == null)
            {
                return;
            }

            var ulayer = GetLayer(layer);
            ulayer.Add(view);
            view.layer = ulayer.layer;

            // History is trimmed from the oldest end after the view moves to the newest position.
            history.SetAsLast(view);
            if (history.Count > Instance.maxHistory)
            {
                history.RemoveAt(0);
            }
            view.Show(onComplete);
        }

        void onHide(UIView view, bool shouldRemove, Action onComplete = null)
        {
            if (view == null)
            {
                return;
            }
            // Hide starts before removal; without shouldRemove the view stays in its layer and in
            // history, so back can return to it.
            view.Hide(onComplete);

            if (shouldRemove)
            {
                history.Remove(view);
                GetLayer(view.layer).Remove(view);
            }
        }

        T clone<T>() where T : UnityEngine.Component
        {
            // The Resources path is the namespace-qualified type name from GetKey.
            var prefab = Resources.Load<T>(GetKey<T>());

            if (prefab == null)
            {
                return null;
            }

            return Util.Clone<T>(prefab, canvas.transform);
        }

        /// <summary>
        /// Lookup order is the layer's registered view, then any T under the canvas including
        /// inactive children, then, if enabled, a fresh clone of a Resources prefab.
        /// </summary>
        T get<T>(string layer) where T : UnityEngine.Component
        {
            var key = GetKey<T>();
            var view = GetLayer(layer).Get(key);
            T comp = null;

            //Try to get from UIManager's private list.
            if (view != null)
            {
                comp = (view.GetComponent<T>());
            }

            //Try to get from child of this Transform.
            if (comp == null)
            {
                comp = canvas.transform.GetComponentInChildren<T>(true);
            }

            //Try to get from Resources.
            if (enableResourceLoad && comp == null)
            {
                var prefab = Resources.Load<T>(key);
                if (prefab != null)
                {
                    comp = Util.Clone<T>(prefab, canvas.transform);
                }
                else
                {
                    // Logged only when resource loading is enabled; the method then returns null.
                    Debug.LogError("View prefab not found: " + key);
                }
            }

            return comp;
        }

        UILayer GetLayer(string layer)
        {
            // Null or empty layer names map to the Default layer.
            if (String.IsNullOrEmpty(layer))
            {
                layer = UILayers.Default.ToString();
            }

            // Layers are created on first use, so any name is valid.
            if (!layerDictionary.ContainsKey(layer))
            {
                var ulayer = new UILayer { layer = layer };
                layerDictionary[layer] = ulayer;
                layers.Add(ulayer);
            }

            return layerDictionary[layer];
        }

        UIView GetViewAnyLayer<T>()
        {
            var key = GetKey<T>();
            // Returns the first registered match, in dictionary iteration order.
            foreach (var item in layerDictionary.Values)
            {
                var view = item.Get(key);
                if (view != null) { return view; }
            }
            return null;
        }

        UIView GetCurrent(string layer)
        {
            return GetLayer(layer).current;
        }

        UIView GetPrevious(string layer)
        {
            return GetLayer(layer).previous;
        }

        string GetKey<T>()
        {
            return typeof(T).ToString();
        }
        #endregion Private Methods
    }

    /// <summary>
    /// One named stack of views: the list is ordered oldest to newest and the dictionary finds a
    /// view by its key.
    /// </summary>
    [Serializable]
    class UILayer
    {
        public string layer;
        public List<UIView> list = new List<UIView>();
        public Dictionary<string, UIView> dictionary = new Dictionary<string, UIView>();

        /// <summary>
        /// Current is the last entry and previous the one before it; each is null when the list is
        /// too short.
        /// </summary>
        public UIView current { get { return list.Count > 0 ? list[list.Count - 1] : null; } }
        public UIView previous { get { return list.Count > 1 ? list[list.Count - 2] : null; } }

        public void Add(UIView view)
        {
            // A new key is appended and indexed; a known view is only moved to the end.
            if (!dictionary.ContainsKey(view.key))
            {
                list.AddDistinct(view);
                dictionary.Add(view.key, view);
            }

            list.SetAsLast(view);

            // After insertion the oldest view is evicted once the list exceeds maxHistory.
            if (list.Count > UI.Instance.maxHistory)
            {
                Remove(list[0]);
            }
        }

        public void Remove(UIView view)
        {
            // Removal only happens for a key this layer knows, and the entry is dropped from both
            // the list and the dictionary.
            if (dictionary.ContainsKey(view.key))
            {
                list.Remove(view);
                dictionary.Remove(view.key);
            }
        }

        public UIView Get(string key)
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            return null;
        }
    }
}
