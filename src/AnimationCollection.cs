/*
 * Only holds an inspector-set array of animation clips, with no behaviour.
 */
using UnityEngine;

public class AnimationCollection : MonoBehaviour {
   public AnimationClip[] animationList;
}
