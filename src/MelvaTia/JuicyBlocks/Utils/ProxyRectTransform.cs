/*
 * Matches this RectTransform to a target RectTransform while keeping its own parent. The Target
 * setter and every LateUpdate briefly reparent it under the target, stretch it to fill, rebuild
 * layout and move it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelvaTia.JuicyBlocks.Utils {
  [RequireComponent(typeof(RectTransform))]
  public class ProxyRectTransform : MonoBehaviour {
    public RectTransform RectTransform {
      get; private set;
    }

    public RectTransform Target {
      get { return m_Target; }
      set { m_Target = value; Refresh(); }
    }

    /// <summary>
    /// RectTransform is cached here, so Refresh cannot run before Awake.
    /// </summary>
    private void Awake () {
      RectTransform = GetComponent<RectTransform>();
    }

    private void LateUpdate () {
      Refresh();
    }

    /// <summary>
    /// SetParent keeps world position by default, so the filled rect survives the return to the old
    /// parent.
    /// </summary>
    private void Refresh () {
      if (Target != null) {
        var parent = RectTransform.parent;
        RectTransform.SetParent(Target);
        RectTransform.FillParent();
        LayoutRebuilder.ForceRebuildLayoutImmediate(Target);
        RectTransform.SetParent(parent);
      }
    }

    [SerializeField]
    private RectTransform m_Target;

    private static Vector2[] s_Corners = new Vector2[4];
  }
}
