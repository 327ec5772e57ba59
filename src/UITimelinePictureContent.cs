/*
 * Placeholder for a picture in a scrolling timeline that holds a picture object only while it
 * overlaps its parent ScrollRect. Populate sets the preferred size and the picture and releases
 * any earlier object. Each Update compares world rectangles, and when the overlap changes,
 * MakeVisible either takes a food picture object from the ObjectPool and fills it, or returns it
 * to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimelinePictureContent : MonoBehaviour {

    public Vector2 fullSize = new Vector2(280, 140);
    public Vector2 halfSize = new Vector2(140, 70);

    LayoutElement layoutElement;
    GameObject uiTimelinePictureGO;
    ScrollRect scrollRect;

    TimelinePicture timelinePicture;
    /// <summary>
    /// Overlap result from the last Update, used to act only when it changes.
    /// </summary>
    bool visible;

    /// <summary>
    /// Corner buffers reused every frame.
    /// </summary>
    Vector3[] corners = new Vector3[4];
    Vector3[] scrollRectCorners = new Vector3[4];

    bool isFullSize = true;

    public void Populate(TimelinePicture picture, bool useFullSize = true)
    {
        isFullSize = useFullSize;

        layoutElement = GetComponent<LayoutElement>();
        if(useFullSize)
        {
            layoutElement.preferredHeight = fullSize.y;
            layoutElement.preferredWidth = fullSize.x;
        }
        else
        {
            layoutElement.preferredHeight = halfSize.y;
            layoutElement.preferredWidth = halfSize.x;
        }

        timelinePicture = picture;
        // With visible reset, the next Update that finds an overlap calls MakeVisible(true).
        visible = false;
        // Any pooled picture still referenced is returned to the pool.
        MakeVisible(false);
        uiTimelinePictureGO = null;
        scrollRect = GetComponentInParent<ScrollRect>();
    }

    public void MakeVisible(bool visible)
    {
        if(visible)
        {
            UISocialTimelinePicturePrefabs prefabs = GetComponentInParent<UISocialTimelinePicturePrefabs>();
            // Only food pictures get an object; other picture types show nothing.
            if (timelinePicture is TimelineFoodPicture)
            {
                GameObject go = uiTimelinePictureGO;
                if (go == null && prefabs != null)
                {
                    go = ObjectPool.Instantiate(prefabs.foodPicturePrefab);
                    uiTimelinePictureGO = go;
                }

                UITimelineFoodPicture uiPicture = go.GetComponent<UITimelineFoodPicture>();
                uiPicture.Populate(timelinePicture as TimelineFoodPicture);

                SceneToolbox.SetParent(go, gameObject, false);
                SceneToolbox.SetActive(go, gameObject);
                go.transform.localPosition = Vector3.zero;
                // Half size is drawn at 0.5 scale, matching halfSize being half of fullSize.
                go.transform.localScale = isFullSize ? Vector3.one : new Vector3(0.5f, 0.5f, 1.0f);
            }
        }
        else
        {
            if (uiTimelinePictureGO != null)
            {
                ObjectPool.Destroy(uiTimelinePictureGO);
                uiTimelinePictureGO = null;
            }
        }
    }

    void Update ()
    {
        if (scrollRect != null)
        {
            bool isVisible = visible;

            GetComponent<RectTransform>().GetWorldCorners(corners);

            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so corners
            // 0 and 2 span the rectangle.
            Rect pictureRect = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);


			scrollRect.GetComponent<RectTransform>().GetWorldCorners(scrollRectCorners);

			Rect scrollRectRect = new Rect(scrollRectCorners[0].x, scrollRectCorners[0].y, scrollRectCorners[2].x - scrollRectCorners[0].x, scrollRectCorners[2].y - scrollRectCorners[0].y);

            visible = scrollRectRect.Overlaps(pictureRect);

            if(visible != isVisible)
            {
                MakeVisible(visible);
            }
        }
        else
        {
            // Until a ScrollRect parent is found, visibility is not tracked and the lookup is
            // retried each frame.
            scrollRect = GetComponentInParent<ScrollRect>();
        }
    }

    void OnDisable()
    {
        // Marks the picture hidden so overlap is rechecked after re-enabling; the pooled object
        // itself is kept.
        visible = false;
    }
}
