/*
 * Plays background music on one assigned source and sound effects on a pool of extra AudioSource
 * components added to the same object, with the music and effect switches stored through
 * PlayerPrefsEx. Each effect played gets an integer id mapped to its source. StopSfx uses that id
 * to fade the effect out, and Update drops the id once its source goes idle. Setting either switch
 * saves it and applies it at once. Start loads the default clip, applies both switches, then marks
 * the manager ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Blaze
{
    public class AudioManager : Manager<AudioManager>
    {
        public AudioSource MusicAudioSource;
        
        public AudioClip DefaultClip;
        
        [SerializeField] private AudioClip openPopup;
        [SerializeField] private AudioClip closePopup;
        
        public static AudioClip OpenPopup
        {
            get { return Instance.openPopup; }
        }
        
        public static AudioClip ClosePopup
        {
            get { return Instance.closePopup; }
        }

        /// <summary>
        /// Pool of effect sources; nothing here removes a source, so the pool keeps its largest
        /// size.
        /// </summary>
        private List<AudioSource> sfxAudioSources = new List<AudioSource>();
        /// <summary>
        /// Maps ids from PlaySfx to their sources; entries leave through StopSfx, or through Update
        /// once the source is idle.
        /// </summary>
        private Dictionary<int, AudioSource> activeSfxs = new Dictionary<int, AudioSource>();
        /// <summary>
        /// Scratch list reused by Update, because the dictionary cannot be changed while its keys
        /// are being enumerated.
        /// </summary>
        private List<int> sfxsToRemove = new List<int>();
        private int nextSfxId;

        public virtual bool IsMusicEnabled
        {
            get { return PlayerPrefsEx.GetBool("MusicEnabled", true); }
            set
            {
                PlayerPrefsEx.SetBool("MusicEnabled", value);
                UpdateMusicState();
            }
        }

        public virtual bool AreSfxEnabled
        {
            get { return PlayerPrefsEx.GetBool("SfxEnabled", true); }
            set
            {
                PlayerPrefsEx.SetBool("SfxEnabled", value);
                UpdateSfxState();
            }
        }

        public virtual void PlayMusic(AudioClip audioClip, float volume = .25f)
        {
            // If music is already playing, the new clip starts at once; otherwise only clip and
            // volume are set, and UpdateMusicState decides whether it plays.
            if (MusicAudioSource.isPlaying)
            {
                MusicAudioSource.Stop();
                MusicAudioSource.clip = audioClip;
                MusicAudioSource.volume = volume;
                MusicAudioSource.Play();
            }
            else
            {
                MusicAudioSource.clip = audioClip;
                MusicAudioSource.volume = volume;
            }
        }

        public virtual int PlaySfx(AudioClip audioClip, float volume = .5f)
        {
            if (AreSfxEnabled)
            {
                // Reuses the first idle pooled source and adds a new component only when every
                // pooled source is busy.
                AudioSource audioSource = sfxAudioSources.FirstOrDefault(x => !x.isPlaying);
                if (audioSource == null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                    sfxAudioSources.Add(audioSource);
                    DEV_Log("Added sfx audio source #{0}", sfxAudioSources.Count);
                }

                audioSource.mute = !AreSfxEnabled;
                audioSource.PlayOneShot(audioClip, volume);
                
                // Pre-increment makes the first id 1, then 2, and so on, so 0 is left to mean that
                // no effect was played.
                activeSfxs[++nextSfxId] = audioSource;
                return nextSfxId;
            }

            return 0;
        }
        
        public virtual void StopSfx(int id)
        {
            // Ids that are unknown, already cleaned up, or 0 are ignored.
            if (AreSfxEnabled && activeSfxs.TryGetValue(id, out AudioSource audioSource))
            {
                audioSource.FadeOut(0.1f);
                activeSfxs.Remove(id);
            }
        }

        private void Start()
        {
            // The clip goes in first: UpdateMusicState starts playback, and a source without a
            // clip plays nothing.
            if (DefaultClip != null)
            {
                PlayMusic(DefaultClip);
            }
            UpdateMusicState();
            UpdateSfxState();

            DEV_Log("Ready");
            Status = ManagerStatus.Ready;
        }

        private void UpdateMusicState()
        {
            bool isEnabled = IsMusicEnabled;
            // Acts only when the playing state differs from the setting; disabling pauses the
            // music rather than stopping it.
            if (MusicAudioSource.isPlaying != isEnabled)
            {
                if (isEnabled)
                {
                    MusicAudioSource.Play();
                }
                else
                {
                    MusicAudioSource.Pause();
                }
            }
        }

        private void UpdateSfxState()
        {
            bool isEnabled = AreSfxEnabled;
            foreach (var source in sfxAudioSources)
            {
                // New sources get their mute flag in PlaySfx, so only current pool members are
                // updated here.
                source.mute = !isEnabled;
            }
        }

        private void Update()
        {
            foreach (int id in activeSfxs.Keys)
            {
                if (!activeSfxs[id].isPlaying)
                {
                    sfxsToRemove.Add(id);
                }
            }

            foreach (int id in sfxsToRemove)
            {
                activeSfxs.Remove(id);
            }
            
            sfxsToRemove.Clear();
        }
    }
}
