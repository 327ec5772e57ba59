// Stand-in for Master Audio (DarkTonic.MasterAudio.MasterAudio): the static sound calls the game makes.
// There is no sound device and no sound bank: every sound group the game names exists and "plays" (its
// variation's AudioSource is started and reported playing until it is stopped or faded out), buses and
// groups keep their volumes, mute and pause states, and fades run over real time in the frame loop on a
// hidden DontDestroyOnLoad GameObject made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        private static MasterAudio instance;
        private static readonly Dictionary<string, MasterAudioGroup> groups = new Dictionary<string, MasterAudioGroup>();
        private static readonly Dictionary<string, GroupBus> buses = new Dictionary<string, GroupBus>();

        private readonly List<Fade> fades = new List<Fade>();

        // ---- playing ----

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            // The delay, variation name, chaining and single-subscribed-play arguments are ignored
            // in this stub, so the sound starts at once; real Master Audio waits delaySoundTime
            // seconds before playing.
            return Play(sType, volumePercentage, pitch);
        }

        public static PlaySoundResult PlaySound(string sType, float volume)
        {
            return Play(sType, volume, null);
        }

        public static PlaySoundResult PlaySound(string sType, bool ignoreTimeScale)
        {
            return Play(sType, 1f, null);
        }

        /// <summary>
        /// Plays the sound and answers whether it played.
        /// </summary>
        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            return Play(sType, volumePercentage, pitch).SoundPlayed;
        }

        public static void StopAllOfSound(string sType)
        {
            GrabGroup(sType).Variation.Stop();
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
            GrabGroup(sType).Variation.FadeOutNow(fadeTime);
        }

        // ---- sound groups ----

        /// <summary>
        /// Every sound group the game names is there: with no sound bank, none is missing.
        /// </summary>
        public static bool SoundGroupExists(string sType)
        {
            return !string.IsNullOrEmpty(sType);
        }

        public static MasterAudioGroup GrabGroup(string sType)
        {
            MasterAudioGroup group;
            // A group name never seen before gets a new group made on the spot, so this never
            // gives null in this stub; real Master Audio gives null for a group that is not in the
            // scene.
            if (!groups.TryGetValue(sType, out group) || group == null)
            {
                GameObject groupObject = new GameObject(sType);
                groupObject.transform.SetParent(Instance.transform, false);
                group = groupObject.AddComponent<MasterAudioGroup>();
                group.Setup(sType);
                groups[sType] = group;
            }
            return group;
        }

        public static float GetGroupVolume(string sType)
        {
            return GrabGroup(sType).groupMasterVolume;
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            GrabGroup(sType).groupMasterVolume = volumeLevel;
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback)
        {
            MasterAudioGroup group = GrabGroup(sType);
            Instance.StartFade(() => group.groupMasterVolume, v => group.groupMasterVolume = v, newVolume, fadeTime, completionCallback);
        }

        public static void MuteGroup(string sType, bool shouldCheckMuteStatus)
        {
            GrabGroup(sType).isMuted = true;
        }

        public static void UnmuteGroup(string sType, bool shouldCheckMuteStatus)
        {
            GrabGroup(sType).isMuted = false;
        }

        // ---- buses ----

        public static GroupBus GrabBusByName(string busName)
        {
            GroupBus bus;
            if (!buses.TryGetValue(busName, out bus))
            {
                bus = new GroupBus();
                buses[busName] = bus;
            }
            return bus;
        }

        public static void SetBusVolumeByName(string busName, float newVolume)
        {
            GrabBusByName(busName).volume = newVolume;
        }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime)
        {
            GroupBus bus = GrabBusByName(busName);
            Instance.StartFade(() => bus.volume, v => bus.volume = v, newVolume, fadeTime, null);
        }

        public static void MuteBus(string busName)
        {
            GrabBusByName(busName).isMuted = true;
        }

        public static void UnmuteBus(string busName, bool shouldCheckMuteStatus)
        {
            GrabBusByName(busName).isMuted = false;
        }

        public static void PauseBus(string busName)
        {
            GrabBusByName(busName).isPaused = true;
        }

        public static void UnpauseBus(string busName)
        {
            GrabBusByName(busName).isPaused = false;
        }

        // ---- inside ----

        private static MasterAudio Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject root = new GameObject("MasterAudio");
                    DontDestroyOnLoad(root);
                    instance = root.AddComponent<MasterAudio>();
                }
                return instance;
            }
        }

        private static PlaySoundResult Play(string sType, float volumePercentage, float? pitch)
        {
            SoundGroupVariation variation = GrabGroup(sType).Variation;
            // The group's volume and mute state and any bus volume, mute or pause are stored but
            // never applied to the voice in this stub; real Master Audio scales a voice by its
            // group and bus volumes.
            variation.Play(volumePercentage, pitch.HasValue ? pitch.Value : 1f);
            return new PlaySoundResult(variation);
        }

        internal void StartFade(Func<float> get, Action<float> set, float target, float time, Action done)
        {
            Fade fade = new Fade();
            fade.set = set;
            fade.from = get();
            fade.to = target;
            fade.time = time;
            fade.done = done;
            fades.Add(fade);
        }

        private void Update()
        {
            foreach (Fade fade in fades.ToArray())
            {
                fade.passed += Time.unscaledDeltaTime;
                float ratio = fade.time > 0f ? Mathf.Clamp01(fade.passed / fade.time) : 1f;
                fade.set(Mathf.Lerp(fade.from, fade.to, ratio));
                if (ratio >= 1f)
                {
                    fades.Remove(fade);
                    if (fade.done != null)
                    {
                        fade.done();
                    }
                }
            }
        }

        private class Fade
        {
            public Action<float> set;
            public float from;
            public float to;
            public float time;
            public float passed;
            public Action done;
        }
    }
}
