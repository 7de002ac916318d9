/*
 * Keeps both switches as plain in-memory properties with no stored preference, while effect
 * playback returns id 0 and stopping does nothing.
 */
using UnityEngine;

namespace Blaze
{
    public class FakeAudioManager : AudioManager
    {
        public override bool IsMusicEnabled { get; set; }

        public override bool AreSfxEnabled { get; set; }

        public override int PlaySfx(AudioClip audioClip, float volume = .5f)
        {
            return 0;
        }
        
        public override void StopSfx(int id) { }
    }
}
