/*
 * Drives a segmented progress bar. SetSegment marks earlier segments complete, the chosen one
 * active and later ones incomplete, moves the label under the active segment and sets its
 * localized title. Update then scales the label using that segment's TweenFactor.
 */
using UnityEngine;
using TMPro;

public class AppearanceProgressBar : MonoBehaviour
{
    public Vector3 labelMaxScale = Vector3.one;
    public CreateCharacterProgressBarSegment[] segments;
    public TextMeshProUGUI label;

    CreateCharacterProgressBarSegment currentSegment;

    public void SetSegment(int segmentIndex)
    {
        for (int i = 0; i < segments.Length; i++)
        {
            if (i == segmentIndex)
            {
                segments[i].SetActive();
                this.currentSegment = segments[i];

                // Offsets the label 40 units below the active segment's local position.
                this.label.transform.localPosition = this.segments[segmentIndex].transform.localPosition + new Vector3(0, -40, 0);
            }
            else if (i < segmentIndex)
            {
                segments[i].SetComplete();
            }
            else
            {
                segments[i].SetIncomplete();
            }
        }

        SetSegmentTitle(segmentIndex);
    }

    void SetSegmentTitle(int segmentIndex)
    {
        // Only indices 0 to 4 have titles, so any other index leaves the previous label text in
        // place.
        switch (segmentIndex)
        {
            case 0:
                this.label.text = GameText.GetString("#avatarflow01");
                break;
            case 1:
                this.label.text = GameText.GetString("#avatarflow02");
                break;
            case 2:
                this.label.text = GameText.GetString("#avatarflow03");
                break;
            case 3:
                this.label.text = GameText.GetString("#avatarflow04");
                break;
            case 4:
                this.label.text = GameText.GetString("#avatarflow05");
                break;
        }
    }

    void Update()
    {
        if (this.currentSegment != null)
        {
            // A TweenFactor of 0 gives unit scale and 1 gives labelMaxScale; for example, 0.5 with
            // a max of 1.2 yields 1.1.
            this.label.transform.localScale = Vector3.Lerp(Vector3.one, labelMaxScale, this.currentSegment.TweenFactor);
        }
    }
}
