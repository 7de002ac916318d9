/*
 * Checks the audio manager's music, sound-effect pool and saved switches by running frames of the
 * engine loop. Music plays on the object's first AudioSource; each sound effect gets an id from
 * PlaySfx and a source from a pool on the same object. The on and off switches are saved as ints
 * in PlayerPrefs, except with FakeAudioManager, which keeps them in memory.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Blaze.Tests
{
    public class AudioTests : Scene
    {
        /// <summary>
        /// AudioClip.Create takes sample count, channels and frequency: music lasts 1000 / 10 = 100
        /// s, beep 3 / 10 = 0.3 s.
        /// </summary>
        private readonly AudioClip music = AudioClip.Create("music", 1000, 1, 10, false);
        private readonly AudioClip beep = AudioClip.Create("beep", 3, 1, 10, false);

        /// <summary>
        /// The manager is added after the AudioSource, so that source comes first among the
        /// components; MusicAudioSource is set after the manager's Awake but before Start, which
        /// waits for the next frame.
        /// </summary>
        private static T MakeManager<T>() where T : AudioManager
        {
            var gameObject = new GameObject("Audio", typeof(AudioSource));
            var manager = gameObject.AddComponent<T>();
            manager.MusicAudioSource = gameObject.GetComponent<AudioSource>();
            return manager;
        }

        [Fact]
        public void MusicStartsWithDefaultClipAndFollowsItsSetting()
        {
            var manager = MakeManager<AudioManager>();
            manager.DefaultClip = music;
            Frames(1);
            Assert.Equal(ManagerStatus.Ready, manager.Status);
            Assert.True(manager.MusicAudioSource.isPlaying);
            Assert.Same(music, manager.MusicAudioSource.clip);

            manager.PlayMusic(beep, 0.7f);
            Assert.True(manager.MusicAudioSource.isPlaying);
            Assert.Same(beep, manager.MusicAudioSource.clip);

            // Turning music off stops it and saves 0; PlayMusic while off only stores clip and
            // volume, and turning music back on plays that stored clip.
            manager.IsMusicEnabled = false;
            Assert.False(manager.MusicAudioSource.isPlaying);
            Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
            manager.PlayMusic(music, 0.3f);
            Assert.False(manager.MusicAudioSource.isPlaying);
            Assert.Equal(0.3f, manager.MusicAudioSource.volume);

            manager.IsMusicEnabled = true;
            Assert.True(manager.MusicAudioSource.isPlaying);
            Assert.Same(music, manager.MusicAudioSource.clip);
        }

        [Fact]
        public void MusicStaysOffOnStartWhenSavedOff()
        {
            // A saved 0 keeps the default clip from playing at start.
            PlayerPrefs.SetInt("MusicEnabled", 0);
            var manager = MakeManager<AudioManager>();
            manager.DefaultClip = music;
            Frames(1);
            Assert.False(manager.MusicAudioSource.isPlaying);
            Assert.False(manager.IsMusicEnabled);
        }

        [Fact]
        public void SoundEffectsUseAPoolOfSources()
        {
            var manager = MakeManager<AudioManager>();
            Frames(1);
            // Ids start at 1, and each of two overlapping beeps gets a new source beside the music
            // source, making three.
            Assert.Equal(1, manager.PlaySfx(beep));
            Assert.Equal(2, manager.PlaySfx(beep));
            var sources = manager.GetComponents<AudioSource>();
            Assert.Equal(3, sources.Length);

            // After four more frames the next beep reuses a pool source and the count stays at
            // three.
            Frames(4);
            Assert.Equal(3, manager.PlaySfx(beep));
            Assert.Equal(3, manager.GetComponents<AudioSource>().Length);

            // Muting reaches sources already in the pool, and PlaySfx returns 0 while effects are
            // off.
            manager.AreSfxEnabled = false;
            Assert.True(sources[1].mute);
            Assert.Equal(0, manager.PlaySfx(beep));
            Assert.Equal(0, PlayerPrefs.GetInt("SfxEnabled", 1));
            manager.AreSfxEnabled = true;
            Assert.False(sources[1].mute);

            // The static OpenPopup returns the clip held in this manager's private field.
            typeof(AudioManager).GetField("openPopup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, beep);
            Assert.Same(beep, AudioManager.OpenPopup);
        }

        [Fact]
        public void StopSfxFadesOutOnceAndFinishedIdsAreForgotten()
        {
            var manager = MakeManager<AudioManager>();
            Frames(1);
            int first = manager.PlaySfx(beep);
            var source = manager.GetComponents<AudioSource>()[1];
            source.volume = 0.8f;
            // StopSfx fades the volume over several frames, then stops the source and puts its
            // volume back to 0.8.
            manager.StopSfx(first);
            Frames(1, 0.05f);
            Assert.True(source.isPlaying);
            Assert.True(source.volume < 0.8f);
            Frames(2, 0.05f);
            Assert.False(source.isPlaying);
            Assert.Equal(0.8f, source.volume);

            int second = manager.PlaySfx(beep);
            // first has ended and its source now plays second, so stopping first must leave it
            // playing.
            manager.StopSfx(first);
            Frames(3, 0.05f);
            Assert.True(source.isPlaying);

            Frames(4);
            manager.PlaySfx(beep);
            // The same holds for second once a newer beep plays on that source.
            manager.StopSfx(second);
            Frames(3, 0.05f);
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void FakeAudioManagerKeepsSettingsInMemory()
        {
            // Settings stay in memory: no MusicEnabled is saved, PlaySfx returns 0 and no music
            // plays.
            var manager = MakeManager<FakeAudioManager>();
            Frames(1);
            Assert.Same(manager, AudioManager.Instance);
            manager.AreSfxEnabled = true;
            manager.IsMusicEnabled = true;
            Assert.True(manager.IsMusicEnabled);
            Assert.Equal(0, manager.PlaySfx(beep));
            Assert.Equal(-1, PlayerPrefs.GetInt("MusicEnabled", -1));
            Assert.False(manager.MusicAudioSource.isPlaying);
        }
    }
}
