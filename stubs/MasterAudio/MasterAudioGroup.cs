// Stand-in for Master Audio (DarkTonic.MasterAudio.MasterAudioGroup): a named sound group with its volume,
// mute state and one variation (voice) that a new play of the group restarts.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudioGroup : MonoBehaviour
    {
        public float groupMasterVolume = 1f;
        public bool isMuted;

        internal SoundGroupVariation Variation { get; private set; }

        /// <summary>
        /// The number of the group's voices now playing.
        /// </summary>
        public int ActiveVoices
        {
            get { return Variation.IsPlaying ? 1 : 0; }
        }

        internal void Setup(string groupName)
        {
            GameObject variationObject = new GameObject(groupName);
            variationObject.transform.SetParent(transform, false);
            Variation = variationObject.AddComponent<SoundGroupVariation>();
            Variation.Setup(groupName);
        }
    }
}
