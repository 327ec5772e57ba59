/*
 * Runs the gift reveal for three story node types: showing the gift box, revealing one gift, and
 * hiding it. Awake registers the handlers with the global story manager. Load must run before any
 * show or reveal node, because it creates the reveal object those handlers need. The show and
 * reveal handlers keep the current context and node in the inherited fields and advance the story
 * only from animation-complete callbacks, so the node stays open until its animation ends. The
 * hide handler also works when nothing was loaded, and it advances at once.
 */
using UnityEngine;
using FullSerializer;


public class SceneGiftHandler : SceneNodeHandler
{
    /// <summary>
    /// Set only by Load. It stays null until then, and CheckGiftIsLoaded uses that null to reject
    /// show and reveal nodes.
    /// </summary>
    private GiftReveal giftReveal;

    /***********
     * PUBLIC
     *************/

    public SceneGiftHandler()
    {

    }

    private void Awake()
    {
        // Registering at Awake binds the three node names as soon as the component exists. The
        // base class records them so they are cleared on destroy.
        Setup(Top.Instance.StoryManager);
    }

    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        SetNodeHandler("showGiftBox", new ProcessStoryNodeHandler(ShowGiftBoxHandler));
        SetNodeHandler("revealGift", new ProcessStoryNodeHandler(RevealGiftHandler));
        SetNodeHandler("hideGift", new ProcessStoryNodeHandler(HideGiftHandler));
    }

    public void Load()
    {
        // The reveal object is created under this object with the main camera and is deactivated
        // right away, so it stays hidden until a gift node uses it.
        GameObject giftRevealGO = SceneToolbox.LoadDynamicSceneObject("Gift Reveal", gameObject, Camera.main);
        giftReveal = giftRevealGO.GetComponent<GiftReveal>();
        SceneToolbox.SetActive(giftRevealGO, false);
    }

    public void AttachGiftToPositioner(GiftPositioner positioner)
    {
        if (giftReveal != null)
        {
            // The reveal object is reparented and its local position zeroed so it sits exactly on
            // the positioner. Called before Load, this does nothing.
            SceneToolbox.SetParent(giftReveal.gameObject, positioner.gameObject, false);
            giftReveal.transform.localPosition = Vector3.zero;
        }
    }


    /***********
     * PRIVATE
     *************/

    private void ShowGiftBoxHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        if (CheckGiftIsLoaded(context))
        {
            // Context and node are stored because the story advances later, from
            // OnBoxAnimationComplete, which reads these fields. Another gift node handled before
            // the animation ends would overwrite them.
            currentStoryContext = context;
            currentNodeData = nodeData;

            giftReveal.Populate();
            giftReveal.BringInBox(OnBoxAnimationComplete);
        }
    }

    private void RevealGiftHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        if (CheckGiftIsLoaded(context))
        {
            currentStoryContext = context;
            currentNodeData = nodeData;

            // The key must be present in the node's input data. It is looked up in the gifts
            // table.
            string giftKey = inputData.AsDictionary["giftKey"].AsString;

            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("gifts");
            SpreadsheetTableRow row = table.GetRowByKey(giftKey);
            if (row == null)
            {
                // On an unknown key the error is logged and the handler returns without starting
                // an animation, so the story does not advance from this node.
                context.LogError("Unknown gift from key " + giftKey, true);
                return;
            }

            const int COLUMN_INDEX_ICON = 5;
            // The icon name is read by column position, the sixth column (index 5). Reordering the
            // table's columns changes which value is used.
            string iconName = row.GetValueFromColumnIndex(COLUMN_INDEX_ICON);
            giftReveal.BringInPresent(iconName, OnRevealAnimationComplete);
        }
    }

    private void HideGiftHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        if (giftReveal != null)
        {
            SceneToolbox.SetActive(giftReveal.gameObject, false);
        }
        // This handler does not require Load and advances immediately. It only hides the object if
        // one exists.
        context.GoToDefaultOutput(nodeData);
    }

    private void OnBoxAnimationComplete(string animName)
    {
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    private void OnRevealAnimationComplete(string animName)
    {
        // The story waits one game second after the present animation before moving on, so the
        // revealed gift stays on screen for that time.
        CoroutineUtils.AfterGameSecondsCoroutine(1f, delegate() {
            currentStoryContext.GoToDefaultOutput(currentNodeData);
        });
    }

    private void OnHideAnimationComplete(string animName)
    {
        SceneToolbox.SetActive(giftReveal.gameObject, false);
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    private bool CheckGiftIsLoaded(StoryContext context)
    {
        // Returns false when Load has not run, and logs an error. Callers then skip the node's
        // work without advancing the story.
        if (giftReveal == null)
        {
            context.LogError("The conversation controller script has not loaded gift objects.", true);
            return false;
        }

        return true;
    }
}
