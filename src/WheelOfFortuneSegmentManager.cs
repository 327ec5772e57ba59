/*
 * Keeps a separate pool of segment content for each icon kind, each seeded in Awake with its
 * inspector-assigned template. Callers draw content through the Get methods and return it all at
 * once through Reset. The pools are only ready after Awake has run their Setup calls.
 */
using UnityEngine;

public class WheelOfFortuneSegmentManager : MonoBehaviour
{
    public WheelOfFortuneSegmentContent goodIconContent;
    public WheelOfFortuneSegmentContent badIconContent;
    public WheelOfFortuneSegmentContent kickIconContent;
    public WheelOfFortuneSegmentContent heartIconContent;
    /// <summary>
    /// This template seeds brokenHeartIconSegmentPool.
    /// </summary>
    public WheelOfFortuneSegmentContent brokenIconContent;

    private ItemPool<WheelOfFortuneSegmentContent> goodIconSegmentPool = new ItemPool<WheelOfFortuneSegmentContent>();
    private ItemPool<WheelOfFortuneSegmentContent> badIconSegmentPool = new ItemPool<WheelOfFortuneSegmentContent>();
    private ItemPool<WheelOfFortuneSegmentContent> kickIconSegmentPool = new ItemPool<WheelOfFortuneSegmentContent>();
    private ItemPool<WheelOfFortuneSegmentContent> heartIconSegmentPool = new ItemPool<WheelOfFortuneSegmentContent>();
    private ItemPool<WheelOfFortuneSegmentContent> brokenHeartIconSegmentPool = new ItemPool<WheelOfFortuneSegmentContent>();

    //=========================================================================================

    private void Awake()
    {
        goodIconSegmentPool.Setup(goodIconContent);
        badIconSegmentPool.Setup(badIconContent);
        kickIconSegmentPool.Setup(kickIconContent);
        heartIconSegmentPool.Setup(heartIconContent);
        brokenHeartIconSegmentPool.Setup(brokenIconContent);
    }

    /// <summary>
    /// Resets all five pools together; there is no way to reset a single kind.
    /// </summary>
    public void Reset()
    {
        goodIconSegmentPool.ResetPool();
        badIconSegmentPool.ResetPool();
        kickIconSegmentPool.ResetPool();
        heartIconSegmentPool.ResetPool();
        brokenHeartIconSegmentPool.ResetPool();
    }

    /// <summary>
    /// Each Get method draws only from its own kind's pool, so content types never mix.
    /// </summary>
    public WheelOfFortuneSegmentContent GetGoodIconContent()
    {
        return goodIconSegmentPool.GetItemFromPool();
    }

    public WheelOfFortuneSegmentContent GetBadIconContent()
    {
        return badIconSegmentPool.GetItemFromPool();
    }

    public WheelOfFortuneSegmentContent GetKickIconContent()
    {
        return kickIconSegmentPool.GetItemFromPool();
    }

    public WheelOfFortuneSegmentContent GetHeartIconContent()
    {
        return heartIconSegmentPool.GetItemFromPool();
    }

    public WheelOfFortuneSegmentContent GetBrokenHeartIconContent()
    {
        return brokenHeartIconSegmentPool.GetItemFromPool();
    }
}
