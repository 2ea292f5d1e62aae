/*
 * Builds small scenes from code and checks the audio library against them. Lib helpers create
 * objects with fields set before Awake, and each run can share or skip saved prefs through
 * NewRun's directory. The tests cover one-shot and looping sounds, fades, music crossfades, saved
 * mute and volume, chained audio-source helpers, the music controller's low-pass filter, and the
 * component that adds click sounds to buttons. The timings assume 60 frames a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers of the library tests in AudioTests, PrefsTests, PoolTests, SceneTests, LayoutTests, MotionTests, DebugToolTests.</summary>
static class Lib
{
    /// <summary>Builds a scene as a scene file would (fields set before Awake) and loads it.</summary>
    public static void Scene(Action build)
    {
        Host.RegisterScene("Scene", build);
        Host.LoadScene(0);
    }

    public static T Add<T>(string name, Transform parent = null, params (string, object)[] fields) where T : Component
    {
        // The object is created with a RectTransform so UI components added to it sit on a UI
        // transform.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // GetComponent comes first so a component type that is already present is reused instead
        // of being added a second time.
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        foreach (var (field, value) in fields)
            Host.Set(c, field, value);
        return c;
    }

    public static T Get<T>(object target, string field)
    {
        // Reads a public or private instance field by name; with a misspelt name GetField returns
        // null and the call throws.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// At 1000 samples per second in mono, seconds * 1000 samples gives a clip exactly that many
    /// seconds long, so 0.5 gives 500 samples.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }
}

public class AudioTests
{
    static Audio MakeAudio(string dir = null, params AudioData[] settings)
    {
        // Without a directory each run gets fresh saved data; passing the same directory carries
        // prefs into the next run.
        NewRun.Start(dir ?? NewRun.Dir());
        Audio audio = null;
        Lib.Scene(() => audio = Lib.Add<Audio>("Audio", null,
            ("clips", new List<AudioClip> { Lib.Clip("click", 0.5f), Lib.Clip("song", 2f) }), ("clipSettings", settings.ToList())));
        return audio;
    }

    [Fact]
    public void PlaysByNameWithItsClipSettingsOnceThenCleansUpOrLoops()
    {
        // The "click" settings give volume 0.5 and pitch 2, so the 0.5 s clip lasts only 0.25 s.
        var audio = MakeAudio(null, new AudioData { clip = Lib.Clip("click", 0.5f), volume = 0.5f, pitch = 2f });
        var loop = Audio.Play("click", 0, true);
        var source = Audio.Play("click");
        Assert.Equal((true, 0.5f, 2f), (source.isPlaying, source.volume, source.pitch));
        Assert.Contains(source, audio.soundList);
        // After 12 frames (0.2 s) the sound still plays; after 24 (0.4 s) it has ended and been
        // destroyed. The destroyed source compares equal to null, and only the looping source
        // stays in soundList.
        Host.Frames(12);
        Assert.True(source.isPlaying);
        Host.Frames(12);
        Assert.True(source == null && loop.isPlaying);
        Assert.Equal(new[] { loop }, audio.soundList);
    }

    [Fact]
    public void FadesInAndOutAroundItsEnd()
    {
        MakeAudio();
        var song = Audio.Play("song", 0.5f);
        // A 0.5 s fade-in reaches about half volume at 15 frames (0.25 s) and full volume by 90
        // frames (1.5 s). At 1.5 s the fade-out over the 2 s song's last 0.5 s begins, so volume
        // is mid-way at 105 frames and the source is gone by 130.
        Assert.InRange(song.volume, 0f, 0.2f);
        Host.Frames(15);
        Assert.InRange(song.volume, 0.3f, 0.7f);
        Host.Frames(75);
        Assert.Equal(1f, song.volume);
        Host.Frames(15);
        Assert.InRange(song.volume, 0.1f, 0.9f);
        Host.Frames(25);
        Assert.True(song == null);
    }

    [Fact]
    public void KeepsMusicAndSoundListsWithTheirMuteAndVolumeAcrossRuns()
    {
        var dir = NewRun.Dir();
        var audio = MakeAudio(dir);
        // Music is muted while sound volume is set to 0.3; music keeps volume 1 and sound stays
        // unmuted, so the two channels are independent.
        Audio.MuteMusic(true);
        Audio.SoundVolume = 0.3f;
        var music = Audio.PlayMusic("song");
        var sound = Audio.Play("click");
        Assert.Equal(new[] { music }, audio.musicList);
        Assert.Equal((true, 1f, false, 0.3f), (music.mute, music.volume, sound.mute, sound.volume));
        Host.Quit();

        // Reusing the directory restores both mutes and the 0.3 sound volume, and ToggleSound then
        // mutes new sounds.
        MakeAudio(dir);
        Assert.Equal((true, false), (Audio.MusicMuted, Audio.SoundMuted));
        Assert.Equal(0.3f, Audio.Play("click").volume);
        Audio.ToggleSound();
        Assert.True(Audio.Play("click").mute);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlayMusicCrossfadesOrWaitsForTheOldTrack(bool crossfade)
    {
        var audio = MakeAudio();
        Audio.PlayMusic("song", 0.5f);
        // With crossfade the second track plays on the very next frame; without it, it waits for
        // the old one to fade. Either way, 36 frames later only the second remains, looping.
        Host.Frames(40);
        var second = Audio.PlayMusic("click", 0.5f, crossfade);
        Host.Frame();
        Assert.Equal(crossfade, second.isPlaying);
        Host.Frames(36);
        Assert.Equal(new[] { second }, audio.musicList);
        Assert.True(second.isPlaying && second.loop);
    }

    [Fact]
    public void ATrackStoppedWhileWaitingForTheOldOneNeverStarts()
    {
        var audio = MakeAudio();
        Audio.PlayMusic("song", 0.5f);
        Host.Frames(40);
        var waiting = Audio.PlayMusic("click", 0.5f);
        Host.Frames(10);
        Audio.StopMusic(0.5f);
        Host.Frames(60);
        // Stopping music while a track is still waiting destroys that track without ever starting
        // it, leaving musicList empty.
        Assert.True(waiting == null && audio.musicList.Count == 0);
    }

    [Fact]
    public void AudioUtilMakesMusicSetsVolumeAndPlaceAndStopsWithAFade()
    {
        var audio = MakeAudio();
        // The helpers chain on the source: MusicVolume 0.5 times its own 0.5 gives 0.25, and Set3D
        // sets full spatial blend, max distance 20 and the position.
        var source = Audio.Get("click").SetMusic().SetVolume(0.5f).Set3D(new Vector3(1, 2, 3), 20f);
        Audio.MusicVolume = 0.5f;
        Assert.Equal(new[] { source }, audio.musicList);
        Assert.Equal((0.25f, 1f, 20f, new Vector3(1, 2, 3)), (source.volume, source.spatialBlend, source.maxDistance, source.transform.position));
        source.SetLoop(true).PlayFadeIn(0.2f);
        Host.Frames(30);
        // A 0.2 s fade-out takes 12 frames, so after 20 frames the source is destroyed and out of
        // musicList.
        source.StopFadeOut(0.2f, true);
        Host.Frames(20);
        Assert.True(source == null && audio.musicList.Count == 0);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MusicControllerPlaysAnotherTrackAndMufflesItsFilters(bool crossFade)
    {
        NewRun.Start(NewRun.Dir());
        var clips = new[] { Lib.Clip("a", 1f), Lib.Clip("b", 1f) };
        Audio audio = null;
        MusicController music = null;
        Lib.Scene(() =>
        {
            audio = Lib.Add<Audio>("Audio", null, ("clips", clips.ToList()));
            music = Lib.Add<MusicController>("Music", null, ("clips", clips), ("crossFade", crossFade), ("fadeInDuration", 0.2f),
                ("fadeOutDuration", 0.2f), ("nextTrackWaitDuration", 0.3f), ("LPFResonance", 2f));
        });
        music.Play();
        Host.Frames(2);
        var first = audio.musicList.Single();
        var filter = first.GetComponent<AudioLowPassFilter>();
        // Unmuffled, the filter cutoff is 5000; SetMuffled moves it to 750 over several frames and
        // applies LPFResonance as the Q.
        Assert.Equal((true, 5000f), (first.isPlaying, filter.cutoffFrequency));
        music.SetMuffled(true);
        Host.Frames(20);
        Assert.Equal((750f, 2f), (filter.cutoffFrequency, filter.lowpassResonanceQ));

        var firstName = first.clip.name;
        // A second Play picks the other clip; with crossFade it starts at once, otherwise it waits
        // for the first track to fade.
        music.Play();
        Host.Frames(2);
        var second = audio.musicList.Last();
        Assert.NotEqual(firstName, second.clip.name);
        Assert.Equal(crossFade, second.isPlaying);
        Host.Frames(30);
        Assert.True(first == null && second.isPlaying);
        // The new track's filter inherits the muffled 750 cutoff.
        Assert.Equal(750f, second.GetComponent<AudioLowPassFilter>().cutoffFrequency);
        // When the 1 s second track ends, the controller moves on to the other clip, so the first
        // clip's name is playing again.
        Host.Frames(90);
        Assert.True(second == null);
        Assert.Equal(firstName, audio.musicList.Single().clip.name);

        music.Play();
        // Stopping right after Play must leave no tracks and log no exception.
        music.Stop();
        Host.Frames(40);
        Assert.Empty(audio.musicList);
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AudioButtonSoundSetterSetsAndRemovesAudioPlayOnItsButtons()
    {
        var audio = MakeAudio();
        var play = Lib.Add<Button>("Play");
        var back = Lib.Add<Button>("Back");
        var setter = Lib.Add<AudioButtonSoundSetter>("Setter", null, ("clip", audio.clips[0]), ("clipBack", audio.clips[1]),
            ("buttons", new List<Button> { play, back }), ("backButtons", new List<Button> { back }));
        // SetAudio gives every button an AudioPlay keyed by the clip name, and back buttons get
        // clipBack's name ("song") instead.
        setter.SetAudio();
        Assert.Equal(("click", "song"), (play.GetComponent<AudioPlay>().key, back.GetComponent<AudioPlay>().key));
        Host.Frame();
        Host.Click(back.gameObject);
        Assert.Equal("song", audio.soundList.Single().clip.name);
        setter.RemoveAudio();
        // A frame passes before checking, because component removal takes effect at the end of the
        // frame.
        Host.Frame();
        Assert.True(play.GetComponent<AudioPlay>() == null && back.GetComponent<AudioPlay>() == null);
    }

    [Fact]
    public void PlayingByAKeyOtherThanItsClipsNameUsesThatKeysSettings()
    {
        // The key "bell" differs from the clip name "chime", so this shows that playing by key
        // uses that key's volume and pitch.
        MakeAudio(null, new AudioData { m_key = "bell", clip = Lib.Clip("chime", 0.5f), volume = 0.3f, pitch = 0.8f });
        var source = Audio.Play("bell");
        Assert.Equal((0.3f, 0.8f), (source.volume, source.pitch));
    }

    [Fact]
    public void ButtonsClickSilentlyAfterRemoveAudioAndOnceAfterSetAudioAgain()
    {
        var audio = MakeAudio();
        var play = Lib.Add<Button>("Play");
        var setter = Lib.Add<AudioButtonSoundSetter>("Setter", null, ("clip", audio.clips[0]), ("buttons", new List<Button> { play }));
        setter.SetAudio();
        Host.Frame();
        setter.RemoveAudio();
        Host.Frame();
        Host.Click(play.gameObject);
        Assert.Empty(audio.soundList);
        setter.SetAudio();
        Host.Frame();
        Host.Click(play.gameObject);
        // After RemoveAudio and SetAudio again, one click plays exactly one sound, so no old
        // listener is left to double it.
        Assert.Single(audio.soundList);
    }
}
