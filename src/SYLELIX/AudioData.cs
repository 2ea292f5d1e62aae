/*
 * A clip with its volume and pitch. The key falls back to the clip's name when m_key is empty, and
 * then clip must be set.
 */
using UnityEngine;

namespace SYLELIX {
  [System.Serializable]
  public class AudioData {
    public string key {
      get {
        return !string.IsNullOrEmpty(m_key) ? m_key : clip.name;
      }
    }

    public string m_key;
    public AudioClip clip;
    [Range(0, 1)]
    public float volume = 1f;
    [Range(-3, 3)]
    public float pitch = 1f;
  }
}
