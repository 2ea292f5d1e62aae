/*
 * Gives a GameObject its own draw order. Objects with a RectTransform get a Canvas with
 * overrideSorting, and other objects get a SortingGroup. Begin adds or reuses this component, runs
 * Init once, then applies the order and an optional sorting layer.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SYLELIX
{
  // Put this script on your image to counter sort the view order
  public class SortingOrder : MonoBehaviour
  {
    [SerializeField]
    int _sortingOrder = 0;

    Canvas canvas;
    SortingGroup sg;

    bool didInit;

    public void SetSortingOrder(int value, string layer = null)
    {
      // The value is stored even before Init; if neither component exists yet, nothing else
      // changes.
      _sortingOrder = value;

      if (canvas != null)
      {
        // A null or empty layer leaves the current sorting layer unchanged.
        if(!string.IsNullOrEmpty(layer))
          canvas.sortingLayerName = layer;
        canvas.sortingOrder = _sortingOrder; //  default layer is zero
      }

      if (sg != null)
      {
        if(!string.IsNullOrEmpty(layer))
          sg.sortingLayerName = layer;
        sg.sortingOrder = _sortingOrder; //  default layer is zero
      }
    }

    void Init()
    {
      // Init runs once per component, so the choice between Canvas and SortingGroup is fixed at
      // the first call.
      if(didInit) return;
      didInit = true;

      if(GetComponent<RectTransform>() != null) // is uGUI Object
      {
        canvas = SYLELIX.Util.GetOrAddComponent<Canvas>(gameObject);
        // Without overrideSorting, a nested Canvas keeps drawing in its parent canvas's order.
        canvas.overrideSorting = true;
      }
      else // Normal Image / Mesh Object
      {
        sg = SYLELIX.Util.GetOrAddComponent<SortingGroup>(gameObject);
      }
    }

    public static SortingOrder Begin(GameObject obj, int sortingOrder, string layer = null)
    {
      var sort = SYLELIX.Util.GetOrAddComponent<SortingOrder>(obj);
      sort.Init();
      sort.SetSortingOrder(sortingOrder, layer);
      return sort;
    }
  }
}
