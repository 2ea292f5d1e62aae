/*
 * At Awake, registers a click handler on its GameObject that opens url with Application.OpenURL.
 */
using UnityEngine;
using SYLELIX;

public class OpenURL : MonoBehaviour
{
  public string url;

  void Awake()
  {
    ClickHandler.Set(gameObject, () => Application.OpenURL(url));
  }
}
