// Stand-in for Master Audio (DarkTonic.MasterAudio.PlaySoundResult, GroupBus, DynamicSoundGroupCreator):
// the result of a play, a bus with its kept volume and states, and the scene component that makes its
// sound groups.
using UnityEngine;
using UnityEngine.Audio;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        internal PlaySoundResult(SoundGroupVariation variation)
        {
            ActingVariation = variation;
        }

        public SoundGroupVariation ActingVariation { get; private set; }

        public bool SoundPlayed
        {
            get { return ActingVariation != null; }
        }
    }

    public class GroupBus
    {
        public float volume = 1f;
        public AudioMixerGroup mixerChannel;
        public bool isMuted;
        public bool isPaused;
    }

    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        /// <summary>
        /// Makes the creator's sound groups. Groups are made when first played (see MasterAudio), so
        /// there is nothing to make ahead.
        /// </summary>
        public void CreateItems()
        {
        }
    }
}
