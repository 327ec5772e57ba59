/*
 * Shows one clip's name in the test list and passes that clip back to AnimationTesting when
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationTestingListItem : MonoBehaviour
{
    public AnimationTesting     testing;
    public Text                 nameText;


    private AnimationClip       clip;

    public void Populate(AnimationClip clip)
    {
        this.nameText.text = clip.name;
        this.clip = clip;
    }

    /// <summary>
    /// Populate must run first, or clip is still null.
    /// </summary>
    public void Selected()
    {
        this.testing.PlayAnimation(this.clip);
    }
}
