/*
 * Plays clips by name through a singleton that creates a new child AudioSource for every play
 * request, files it under its clip name, and sorts it into a sound or music list that mute and
 * volume changes walk. Play or playMusic resolves a name, GetSource builds the source, and Play,
 * PlayOnce or PlayLoop starts it with an optional fade; PlayOnce then watches the source and
 * destroys it when it ends. Fades run as coroutines tracked per source. Mute and volume are saved
 * to PlayerPrefs, and Update pushes Inspector edits through the same setters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    public class Audio : SingletonMono<Audio>
    {
        // Mute
        [SerializeField] private bool soundMuted;
        [SerializeField] private bool musicMuted;
        /// <summary>
        /// These hold the values Update last applied; a mismatch with the serialized flags means
        /// they were changed in the Inspector.
        /// </summary>
        private bool _soundMuted;
        private bool _musicMuted;

        // Dictionaries
        private Dictionary<string, List<AudioSource>> dictionary_sources = new Dictionary<string, List<AudioSource>>();
        /// <summary>
        /// Maps clips by asset name and is filled from clips by CalibrateDictionaries; GetClip
        /// reads it when no AudioData has the requested key.
        /// </summary>
        private Dictionary<string, AudioClip> dictionary_clips = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Keyed by AudioData key rather than clip name, so one clip can be played under several
        /// keys, each with its own pitch and volume. VolumeData looks entries up by the source's
        /// GameObject name, which GetSource sets to that key.
        /// </summary>
        private Dictionary<string, AudioData> dictionary_clip_settings = new Dictionary<string, AudioData>();
        /// <summary>
        /// Per-source settings, created lazily by GetSetting (for example through SetVolume) and
        /// multiplied in by VolumeData.
        /// </summary>
        private Dictionary<AudioSource, AudioData> dictionary_source_settings = new Dictionary<AudioSource, AudioData>();
        /// <summary>
        /// Holds the coroutines running for each source, so a new fade or RemoveSource can stop
        /// them; StopCoroutines drops the entry.
        /// </summary>
        private Dictionary<AudioSource, List<Coroutine>> dictionary_source_coroutines = new Dictionary<AudioSource, List<Coroutine>>();

        // Volume
        [SerializeField, Range(0, 1)] private float soundVolume = 1;
        [SerializeField, Range(0, 1)] private float musicVolume = 1;
        /// <summary>
        /// These start at 1 like the serialized defaults, so Update only reacts once the serialized
        /// volume differs.
        /// </summary>
        private float _soundVolume = 1;
        private float _musicVolume = 1;

        // PlayerPrefs
        string soundMutedKey = "soundMuted";
        /// <summary>
        /// Mutes are stored as 0 or 1 ints and volumes as floats.
        /// </summary>
        string musicMutedKey = "musicMuted";
        string soundVolKey = "soundVol";
        string musicVolKey = "musicVol";

        // Lists
        [SerializeField] public List<AudioClip> clips = new List<AudioClip>();
        /// <summary>
        /// CalibrateDictionaries binds only entries that have a clip.
        /// </summary>
        [SerializeField] private List<AudioData> clipSettings = new List<AudioData>();
        /// <summary>
        /// Membership decides whether a source follows sound or music mute and volume; SetSound and
        /// SetMusic move a source between the two lists.
        /// </summary>
        [HideInInspector] public List<AudioSource> soundList = new List<AudioSource>();
        [HideInInspector] public List<AudioSource> musicList = new List<AudioSource>();

        #region Initialize
        /// <summary>
        /// Runs once, when Instance first resolves. A missing mute key reads as 0, so the default
        /// is unmuted. A missing volume key leaves the serialized volume in place, while a stored
        /// value is applied and written back.
        /// </summary>
        protected override void OnInitialize()
        {
            // Mute
            muteMusic(PlayerPrefs.GetInt(musicMutedKey) > 0);
            muteSound(PlayerPrefs.GetInt(soundMutedKey) > 0);

            // Volume
            if (PlayerPrefs.HasKey(musicVolKey)) SetMusicVolume(PlayerPrefs.GetFloat(musicVolKey));
            if (PlayerPrefs.HasKey(soundVolKey)) SetSoundVolume(PlayerPrefs.GetFloat(soundVolKey));

            // Initialize dictionaries
            CalibrateDictionaries();
        }
        /// <summary>
        /// Rebuilds the name lookups from the serialized lists. A later clip with the same name
        /// replaces an earlier one, and every clip name starts again with an empty source list.
        /// </summary>
        void CalibrateDictionaries()
        {
            dictionary_clips.Clear();
            dictionary_sources.Clear();
            dictionary_clip_settings.Clear();

            // Bind clips
            foreach (AudioClip clip in clips)
            {
                dictionary_clips[clip.name] = clip;
                dictionary_sources[clip.name] = new List<AudioSource>();
            }

            // Bind settings
            foreach (AudioData data in clipSettings)
            {
                if (data.clip != null)
                {
                    dictionary_clip_settings[data.key] = data;
                }
            }
        }
        #endregion

        #region Macros
        /// <summary>
        /// Every call creates a new source that has not started playing; sources are not reused.
        /// </summary>
        public static AudioSource Get(string name) => Instance.GetSource(name);
        #endregion

        #region Music
        public static AudioSource PlayMusic(string name, float fadeDuration = 0, bool crossfade = false) => Instance.playMusic(name, fadeDuration, crossfade);
        public static void StopMusic(float fadeDuration) => Instance.stopMusic(fadeDuration);
        #endregion

        #region Play
        /// <summary>
        /// Every call creates a new source. A looping source lasts until it is stopped, while a
        /// one-shot source is faded out and destroyed when it ends. An unknown name logs an error
        /// and returns null.
        /// </summary>
        public static AudioSource Play(string name, float fadeDuration = 0, bool loop = false)
        {
            AudioSource source = Instance.GetSource(name);
            if (source == null) return null;
            return loop ? Instance.PlayLoop(source, fadeDuration) : Instance.PlayOnce(source, fadeDuration);
        }
        /// <summary>
        /// The clip's own name is used as the key, so AudioData under that name applies.
        /// </summary>
        public static AudioSource Play(AudioClip clip, float fadeDuration = 0, bool loop = false)
        {
            AudioSource source = Instance.GetSource(clip);
            return loop ? Instance.PlayLoop(source, fadeDuration) : Instance.PlayOnce(source, fadeDuration);
        }
        #endregion

        #region Static
        /// <summary>
        /// These read the serialized fields, which the setters and Update keep in step with the
        /// sources.
        /// </summary>
        public static bool SoundMuted => Instance.soundMuted;
        public static bool MusicMuted => Instance.musicMuted;
        public static float MusicVolume { get => Instance.musicVolume; set => Instance.SetMusicVolume(value); }
        public static float SoundVolume { get => Instance.soundVolume; set => Instance.SetSoundVolume(value); }
        public static void MuteSound(bool mute) => Instance.muteSound(mute);
        public static void MuteMusic(bool mute) => Instance.muteMusic(mute);
        public static void ToggleSound() => Instance.toggleSound();
        public static void ToggleMusic() => Instance.toggleMusic();
        #endregion
        /// <summary>
        /// These take an enabled flag, which is the inverse of muted.
        /// </summary>
        public void SetMusic(bool enabled) => muteMusic(!enabled);
        public void SetSound(bool enabled) => muteSound(!enabled);
        public void toggleSound() => muteSound(!soundMuted);
        public void toggleMusic() => muteMusic(!musicMuted);
        #region Unity Events
        /// <summary>
        /// In the editor outside Play mode, reloads the clip list from Resources each time gizmos
        /// are drawn.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!Application.isPlaying)
            {
                Calibrate();
            }
        }
        /// <summary>
        /// Polls the serialized mute and volume fields every frame so Inspector changes reach the
        /// sources and PlayerPrefs.
        /// </summary>
        private void Update()
        {
            if (_soundMuted != soundMuted)
            {
                muteSound(soundMuted);
                _soundMuted = soundMuted; 
            }

            if (_musicMuted != musicMuted)
            {
                muteMusic(musicMuted);
                _musicMuted = musicMuted;
            }

            if (_soundVolume != soundVolume)
            {
                SetSoundVolume(soundVolume);
                _soundVolume = soundVolume;
            }
            if (_musicVolume != musicVolume)
            {
                SetMusicVolume(musicVolume);
                _musicVolume = musicVolume;
            }
        }
        #endregion

        #region Calibrate
        void Calibrate()
        {
            // An empty path loads every AudioClip under any Resources folder.
            clips = new List<AudioClip>(Resources.LoadAll<AudioClip>(string.Empty));
            CalibrateDictionaries();
        }
        #endregion

        #region Volume
        /// <summary>
        /// Stores the new level, then recomputes each sound source through VolumeForSource so
        /// per-clip and per-source factors stay applied. The level is not clamped here;
        /// VolumeForSource clamps the product.
        /// </summary>
        public void SetSoundVolume(float volume)
        {
            // Update all sources
            soundVolume = volume;
            foreach (AudioSource source in soundList)
                source.volume = VolumeForSource(source);

            // Save Player Prefs
            PlayerPrefs.SetFloat(soundVolKey, soundVolume);
        }
        public void SetMusicVolume(float volume)
        {
            // Update all sources
            musicVolume = volume;
            foreach (AudioSource source in musicList)
                source.volume = VolumeForSource(source);

            // Save Player Prefs
            PlayerPrefs.SetFloat(musicVolKey, musicVolume);
        }
        #endregion

        #region Mute
        /// <summary>
        /// This reaches existing sound sources only; new sources read the flag in SetSound.
        /// </summary>
        private void muteSound(bool isMuted)
        {
            soundMuted = isMuted;

            foreach (AudioSource source in soundList)
                source.mute = isMuted;

            // Save in player prefs
            PlayerPrefs.SetInt(soundMutedKey, isMuted ? 1 : 0);
        }
        private void muteMusic(bool isMuted)
        {
            musicMuted = isMuted;

            foreach (AudioSource source in musicList)
                source.mute = isMuted;

            // Save in player prefs
            PlayerPrefs.SetInt(musicMutedKey, isMuted ? 1 : 0);
        }
        #endregion

        #region Stop
        /// <summary>
        /// With destroy, the source leaves its clip's list at once, before any fade, so the delayed
        /// start in playMusic sees it as gone. The fade goes through FadeOut, which stops any fade
        /// or end watcher already running on the source.
        /// </summary>
        public void Stop(AudioSource source, float fadeDuration = 0, bool destroy = false)
        {
            if (destroy) RemoveSourceReference(source);
            if (fadeDuration > 0)
            {
                FadeOut(source, fadeDuration, () =>
                {
                    source.Stop();
                    if (destroy) RemoveSource(source);
                });
            }
            else
            {
                source.Stop();
                if (destroy) RemoveSource(source);
            }
        }
        public void stopMusic(float fadeDuration)
        {
            // Iterates over a copy because Stop with destroy removes sources from musicList, right
            // away when fadeDuration is 0.
            foreach (AudioSource source in new List<AudioSource>(musicList))
                Stop(source, fadeDuration, true);
        }
        /// <summary>
        /// Stops the current music with the same fade, then creates the new source and marks it as
        /// music. If music was playing and crossfade is off, the start waits fadeDuration so the
        /// old track fades out first; with crossfade, both fade together. The source is returned
        /// even when its start is delayed.
        /// </summary>
        public AudioSource playMusic(string name, float fadeDuration = 0, bool crossfade = false)
        {
            // Read before stopMusic, which may empty musicList immediately.
            bool wasPlayingMusic = musicList.Count > 0;

            stopMusic(fadeDuration);

            AudioSource source = GetSource(name);
            if (source == null) return null;
            source.SetMusic();

            // Skips the start if the source was destroyed or stopped with destroy in the meantime,
            // for example by another playMusic or StopMusic during the delay.
            System.Action playAction = () => { if (!Util.IsDestroyed(source) && dictionary_sources[source.clip.name].Contains(source)) PlayLoop(source, fadeDuration); };

            if (crossfade || !wasPlayingMusic)
                playAction(); // play immediately
            else
                Sequencer.Invoke(playAction, fadeDuration); // play after stop fades out

            return source;
        }
        #endregion

        #region Play
        /// <summary>
        /// Loop is set after Play, so any fade-in started there keeps running.
        /// </summary>
        public AudioSource PlayLoop(AudioSource source, float fadeDuration = 0)
        {
            Play(source, fadeDuration).SetLoop(true);
            return source;
        }
        /// <summary>
        /// The end watcher starts without stopping other coroutines, so the fade-in from Play runs
        /// alongside it.
        /// </summary>
        public AudioSource PlayOnce(AudioSource source, float fadeDuration = 0)
        {
            Play(source, fadeDuration);
            FadeOutOnFinished(source, fadeDuration, true); //async
            return source;
        }
        /// <summary>
        /// A fade starts from volume 0 and rises towards VolumeForSource; without one, the volume
        /// is set straight to that value.
        /// </summary>
        public AudioSource Play(AudioSource source, float fadeDuration = 0)
        {
            source.Play();
            if (fadeDuration > 0)
            {
                source.volume = 0;
                FadeIn(source, fadeDuration, null);
            }
            else source.volume = VolumeForSource(source);
            return source;
        }
        #endregion

        #region Get
        /// <summary>
        /// A null, empty or unknown name returns null.
        /// </summary>
        public AudioClip GetClip(string name)
        {
            if (!string.IsNullOrEmpty(name) && dictionary_clips.ContainsKey(name))
                return dictionary_clips[name];
            else
                return null;
        }
        public AudioData GetData(string name)
        {
            if (!string.IsNullOrEmpty(name) && dictionary_clip_settings.ContainsKey(name))
                return dictionary_clip_settings[name];
            else
                return null;
        }
        /// <summary>
        /// The first request for a source creates and keeps a default AudioData for it.
        /// </summary>
        public AudioData GetSetting(AudioSource source)
        {
            if (!dictionary_source_settings.ContainsKey(source))
                dictionary_source_settings[source] = new AudioData();
            return dictionary_source_settings[source];
        }
        /// <summary>
        /// Makes a new GameObject under this object, named by the key or else by the clip name;
        /// that name is what VolumeData later uses to find the AudioData. The source starts as
        /// sound, and its clip's list is created on demand for clips outside clips.
        /// </summary>
        AudioSource GetSource(AudioClip clip, string key = null)
        {
            if (clip == null) return null;

            string name = clip.name;
            AudioData data = GetData(key ?? name);

            if (!dictionary_sources.ContainsKey(name))
                dictionary_sources[name] = new List<AudioSource>();

            List<AudioSource> source_list = dictionary_sources[name];

            // Create AudioSource
            AudioSource source = new GameObject(key ?? name).AddComponent<AudioSource>();
            Util.ReparentAndReset(source.transform, transform);
            source.clip = clip;
            source.SetSound();
            source.playOnAwake = false; // source will not play until told to      
            source_list.Add(source);

            // The AudioData pitch replaces the default, and its volume scales the value SetSound
            // just set.
            if (data != null)
            {
                source.pitch = data.pitch;
                source.volume *= data.volume;
            }

            return source;
        }
        /// <summary>
        /// An AudioData entry with this key wins over a clip of the same name. The key is passed on
        /// and becomes the GameObject name.
        /// </summary>
        AudioSource GetSource(string name)
        {
            AudioData data = GetData(name);
            AudioClip clip = data != null ? data.clip : GetClip(name);
            if (clip == null)
            {
                Debug.LogError("Invalid Clip: " + name);
                return null;
            }

            return GetSource(clip, name);
        }
        #endregion

        #region RemoveSource
        /// <summary>
        /// Stops the source's coroutines, unregisters it from every list and destroys its
        /// GameObject.
        /// </summary>
        void RemoveSource(AudioSource source)
        {
            StopCoroutines(source);
            RemoveSourceReference(source);
            soundList.Remove(source);
            musicList.Remove(source);
            Destroy(source.gameObject);
        }
        /// <summary>
        /// Only the per-name list changes; the source keeps playing and stays in the sound or music
        /// list.
        /// </summary>
        void RemoveSourceReference(AudioSource source)
        {
            dictionary_sources[source.clip.name].Remove(source);
        }
        #endregion

        #region FadeOutOnFinished
        /// <summary>
        /// With destroy, the reference is dropped up front, as Stop does.
        /// </summary>
        void FadeOutOnFinished(AudioSource source, float fadeDuration, bool destroy)
        {
            if (destroy) RemoveSourceReference(source);
            RunCoroutine(source, fadeOutOnFinished(source, fadeDuration, destroy), false);
        }
        #endregion
            
        #region Coroutines
        /// <summary>
        /// By default, any coroutines already running on the source are stopped first, so a new
        /// fade replaces an old one. They run on this object, so they end if it is disabled or
        /// destroyed.
        /// </summary>
        void RunCoroutine(AudioSource source, IEnumerator routine, bool stopCoroutines = true)
        {
            if (stopCoroutines) StopCoroutines(source);
            Coroutine coroutine = StartCoroutine(routine);
            if (!dictionary_source_coroutines.ContainsKey(source))
                dictionary_source_coroutines[source] = new List<Coroutine>();

            dictionary_source_coroutines[source].Add(coroutine);
        }
        void StopCoroutines(AudioSource source)
        {
            if (dictionary_source_coroutines.ContainsKey(source))
            {
                foreach (var co in dictionary_source_coroutines[source])
                    StopCoroutine(co);

                dictionary_source_coroutines.Remove(source);
            }
        }
        #endregion

        #region Fade
        /// <summary>
        /// Polls every 0.05 s. It first waits until the source is playing with a time past 0, then
        /// stops waiting when playback stops, rewinds to 0 or enters the last fadeDuration seconds;
        /// a 3 s clip with a 0.5 s fade starts fading at about 2.5 s. A destroyed source ends the
        /// coroutine without a fade.
        /// </summary>
        IEnumerator fadeOutOnFinished(AudioSource source, float fadeDuration, bool destroy)
        {
            bool started = false;
            while (true)
            {
                if (Util.IsDestroyed(source))
                {
                    yield break;
                }
               
                if (!started)
                {
                    started = source.isPlaying && source.time > 0;
                }
                else
                {
                    if (!source.isPlaying)
                        break;
                    else if (source.time == 0)
                        break;
                    else if (source.time >= source.clip.length - fadeDuration)
                        break;
                }

                yield return CoroutineHelper.Wait(.05f);
            }

            // The fade starts from the current volume, and with destroy the source is removed once
            // it is silent.
            yield return fadeTo(source, 0, fadeDuration, null);
            if (destroy) RemoveSource(source);
        }
        public void FadeIn(AudioSource source, float fadeDuration, System.Action onFinished)
        {
            RunCoroutine(source, fadeTo(source, VolumeForSource(source), fadeDuration, onFinished));
        }
        public void FadeOut(AudioSource source, float fadeDuration, System.Action onFinished)
        {
            RunCoroutine(source, fadeTo(source, 0, fadeDuration, onFinished));
        }
        /// <summary>
        /// Moves the volume linearly in 0.05 s steps. For 1 s from 0 to 0.8, the rate is 0.8 × 0.05
        /// / 1 = 0.04 over about 20 steps. The volume is then set exactly to the target to absorb
        /// float drift, and onFinished runs; a zero or negative duration jumps straight there.
        /// </summary>
        IEnumerator fadeTo(AudioSource source, float targetVolume, float fadeDuration, System.Action onFinished)
        {
            if (fadeDuration > 0)
            {
                float dt = .05f;
                float time = fadeDuration;
                float rate = (targetVolume - source.volume) * dt / fadeDuration;

                while (time > 0)
                {
                    time -= (dt);
                    source.volume += rate;
                    yield return CoroutineHelper.Wait(dt);

                }
            }

            source.volume = targetVolume;
            if (onFinished != null) onFinished();
            yield return null;
        }
        #endregion

        #region Volume
        /// <summary>
        /// Multiplies the AudioData volume, found by the source's GameObject name, by the source's
        /// own setting; the result is 1 when neither exists.
        /// </summary>
        float VolumeData(AudioSource source)
        {
            float volume = 1;
            string name = source.name;
            if (dictionary_clip_settings.ContainsKey(name))
                volume *= dictionary_clip_settings[name].volume;
            if (dictionary_source_settings.ContainsKey(source))
                volume *= dictionary_source_settings[source].volume;

            return volume;
        }
        /// <summary>
        /// A clip setting of 0.5, a source setting of 1 and a music volume of 0.8 give 0.4, clamped
        /// to 0..1. Membership in musicList picks the music or sound level.
        /// </summary>
        public float VolumeForSource(AudioSource source) => Mathf.Clamp01(VolumeData(source) * (IsMusicSource(source) ? MusicVolume : SoundVolume));
        bool IsMusicSource(AudioSource source) => musicList.Contains(source);
        #endregion
    }
    #region AudioUtil
    /// <summary>
    /// Extension methods that route AudioSource calls through Audio.Instance so list membership,
    /// settings and fades stay tracked.
    /// </summary>
    public static class AudioUtil
    {
        #region 3D
        /// <summary>
        /// A spatialBlend of 1 makes the source fully 3D, and range becomes its maxDistance.
        /// </summary>
        public static AudioSource Set3D(this AudioSource source, Vector3 position, float range = 100)
        {
            source.spatialBlend = 1;
            source.transform.position = position;
            source.maxDistance = range;
            return source;
        }
        #endregion

        #region Sound Music
        /// <summary>
        /// List membership is set before VolumeForSource, which reads musicList to choose between
        /// the sound and music levels.
        /// </summary>
        public static AudioSource SetSound(this AudioSource source)
        {
            Audio.Instance.soundList.Add(source);
            Audio.Instance.musicList.Remove(source);
            source.mute = Audio.SoundMuted;
            source.volume = Audio.Instance.VolumeForSource(source);
            return source;
        }
        public static AudioSource SetMusic(this AudioSource source)
        {
            Audio.Instance.soundList.Remove(source);
            Audio.Instance.musicList.Add(source);
            source.mute = Audio.MusicMuted;
            source.volume = Audio.Instance.VolumeForSource(source);
            return source;
        }
        #endregion

        #region Volume
        /// <summary>
        /// Keeps the value as the source's own factor for later VolumeForSource calls, but sets the
        /// raw value now, without the global level.
        /// </summary>
        public static AudioSource SetVolume(this AudioSource source, float volume)
        {
            AudioData settings = Audio.Instance.GetSetting(source);
            settings.volume = volume;
            source.volume = volume;
            return source;
        }
        #endregion

        #region Loop
        public static AudioSource SetLoop(this AudioSource source, bool loop)
        {
            source.loop = loop;
            return source;
        }
        public static TSequence Loop(this AudioSource source, float fadeDuration, float loopInterval = 0, int loopCount = -1) => source.LoopSection(0, source.clip.length, fadeDuration, loopInterval, loopCount);
        /// <summary>
        /// Builds a sequence that plays from startTime, waits until fadeDuration before endTime,
        /// stops with a fade, and repeats with loopInterval and loopCount. For example, 2 to 10
        /// with a 1 s fade plays for 7 s, then fades for 1 s.
        /// </summary>
        public static TSequence LoopSection(this AudioSource source, float startTime, float endTime, float fadeDuration, float loopInterval = 0, int loopCount = -1)
        {
            float duration = endTime - startTime - fadeDuration;
            return Sequencer.Sequence()
                .Append(() =>
                {
                    if (fadeDuration > 0) source.PlayFadeIn(fadeDuration);
                    else source.Play();
                    source.time = startTime;
                }, duration)
                .Append(() =>
                {
                    // destroy is false so the same source can play again on the next repeat.
                    if (fadeDuration > 0) source.StopFadeOut(fadeDuration, false);
                    else source.Stop();
                }, fadeDuration)
                .Repeat(loopInterval, loopCount);
        }
        #endregion

        #region Fadetion
        public static AudioSource FadeOut(this AudioSource source, float fadeDuration)
        {
            Audio.Instance.FadeOut(source, fadeDuration, null);
            return source;
        }
        public static AudioSource FadeIn(this AudioSource source, float fadeDuration)
        {
            Audio.Instance.FadeIn(source, fadeDuration, null);
            return source;
        }
        /// <summary>
        /// Starts playback at volume 0 with no fade scheduled.
        /// </summary>
        public static AudioSource PlaySilenced(this AudioSource source)
        {
            source.Play();
            source.volume = 0;
            return source;
        }
        public static AudioSource PlayFadeIn(this AudioSource source, float fadeDuration)
        {
            Audio.Instance.Play(source, fadeDuration);
            return source;
        }
        /// <summary>
        /// Fades in, then fades out before the end and destroys the source.
        /// </summary>
        public static AudioSource PlayFadeInOut(this AudioSource source, float fadeDuration)
        {
            Audio.Instance.PlayOnce(source, fadeDuration);
            return source;
        }
        public static AudioSource StopFadeOut(this AudioSource source, float fadeDuration, bool destroy = false)
        {
            Audio.Instance.Stop(source, fadeDuration, destroy);
            return source;
        }
        #endregion

        #region Clip
        /// <summary>
        /// Uses 0.02 rather than 0 because fadeOutOnFinished treats a time of 0 as the end of
        /// playback and would fade out and remove a one-shot source.
        /// </summary>
        public static AudioSource Restart(this AudioSource source)
        {
            source.time = 0.02f;
            return source;
        }
        #endregion
    }
    #endregion
}
