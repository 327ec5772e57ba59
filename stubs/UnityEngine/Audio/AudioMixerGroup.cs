// Stand-in for the Unity engine (UnityEngine.Audio): AudioMixerGroup, a named output that holds nothing else.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
