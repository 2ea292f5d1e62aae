/*
 * Two toggles show whether sound and music are on: Load copies the current mute states into them,
 * and switching a toggle off mutes that channel.
 */
using UnityEngine;
using UnityEngine.UI;

using SYLELIX;

public class UISettings : MonoBehaviour, ILoadable
{
    [SerializeField]private Toggle T_Sound;
    [SerializeField]private Toggle T_Music;

    private void Awake()
    {
        T_Sound.onValueChanged.AddListener(isOn => Audio.MuteSound(!isOn));
        T_Music.onValueChanged.AddListener(isOn => Audio.MuteMusic(!isOn));
    }

    public void Load()
    {
        T_Sound.isOn = !Audio.SoundMuted;
        T_Music.isOn = !Audio.MusicMuted;
    }
}
