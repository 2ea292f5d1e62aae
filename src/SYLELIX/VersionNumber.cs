/*
 * Writes "V " and Application.version (for example "V 1.2") into a Text every frame. In edit mode
 * it also names the object and finds or adds the Text, which is kept in a hidden serialized field
 * for play mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYLELIX
{
  [ExecuteInEditMode]
  public class VersionNumber : MonoBehaviour
  {
    [HideInInspector]
    [SerializeField]
    Text label;

    void Update()
    {
      if(!Application.isPlaying)
      {
        name = "Version Number";
        if(label == null)
          label = Util.GetOrAddComponent<Text>(gameObject);
      }

      label.text = "V " + Application.version;
    }
  }
}
