// Stand-in for Master Audio (DarkTonic.MasterAudio.SoundGroupVariation and SoundGroupVariationUpdater): a
// voice of a sound group, playing through its AudioSource (VarAudio). With no sound device it is playing
// from Play until it is stopped, paused or faded out; a fade-out lowers its volume over real time.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation : MonoBehaviour
    {
        private string soundGroupName;
        private float fadeOutTime;
        private float fadeOutPassed;
        private float fadeOutStartVolume;
        private bool fadingOut;

        public AudioSource VarAudio { get; private set; }

        public SoundGroupVariationUpdater VariationUpdater { get; private set; }

        public string SoundGroupName
        {
            get { return soundGroupName; }
        }

        public bool IsPlaying
        {
            get { return VarAudio.isPlaying; }
        }

        internal void Setup(string groupName)
        {
            soundGroupName = groupName;
            VarAudio = gameObject.AddComponent<AudioSource>();
            // No sound bank: the clip is a blank placeholder (of no known length) named after the group.
            VarAudio.clip = new AudioClip();
            VarAudio.clip.name = groupName;
            VariationUpdater = gameObject.AddComponent<SoundGroupVariationUpdater>();
            VariationUpdater.enabled = false;
        }

        internal void Play(float volume, float pitch)
        {
            fadingOut = false;
            VarAudio.volume = volume;
            VarAudio.pitch = pitch;
            VarAudio.Play();
            VariationUpdater.enabled = true;
        }

        public void Pause()
        {
            VarAudio.Pause();
        }

        public void Stop(bool stopSustainLoop = false, bool fadeOut = false)
        {
            fadingOut = false;
            VarAudio.Stop();
            VariationUpdater.enabled = false;
        }

        /// <summary>
        /// Fades out over the variation's own fade time; no sound bank sets one, so it stops now.
        /// </summary>
        public void FadeOutNow()
        {
            FadeOutNow(0f);
        }

        /// <summary>
        /// Lowers the volume to nothing over fadeTime seconds of real time, then stops.
        /// </summary>
        public void FadeOutNow(float fadeTime)
        {
            if (!VarAudio.isPlaying)
            {
                return;
            }
            if (fadeTime <= 0f)
            {
                Stop();
                return;
            }
            fadingOut = true;
            fadeOutTime = fadeTime;
            fadeOutPassed = 0f;
            fadeOutStartVolume = VarAudio.volume;
        }

        /// <summary>
        /// Routes the voice to its bus's mixer group; with no mixer there is nothing to route.
        /// </summary>
        public void SetMixerGroup()
        {
        }

        private void Update()
        {
            if (!fadingOut)
            {
                return;
            }
            fadeOutPassed += Time.unscaledDeltaTime;
            float ratio = fadeOutTime > 0f ? Mathf.Clamp01(fadeOutPassed / fadeOutTime) : 1f;
            VarAudio.volume = Mathf.Lerp(fadeOutStartVolume, 0f, ratio);
            if (ratio >= 1f)
            {
                Stop();
            }
        }
    }

    /// <summary>
    /// The per-voice updater component, enabled while its voice plays.
    /// </summary>
    public class SoundGroupVariationUpdater : MonoBehaviour
    {
    }
}
