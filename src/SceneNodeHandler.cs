/*
 * Base class for scene components that register story node handlers with a story manager and clear
 * them when destroyed. Setup must run before SetNodeHandler, because registration is silently
 * skipped while the manager is null.
 */
using UnityEngine;
using FullSerializer;

public abstract class SceneNodeHandler : MonoBehaviour 
{
	protected StoryManager storyManager;
	protected StoryContext currentStoryContext;
	protected fsData currentNodeData;

	/// <summary>
	/// Holds the names registered through SetNodeHandler, which RemoveHandlers clears from the
	/// manager. A name registered twice appears twice.
	/// </summary>
	private BetterList<string> handlersToRemove = new BetterList<string>();

	/***********
	 * PUBLIC
	 *************/
	
	protected SceneNodeHandler()
	{
		
	}

	public virtual void Setup(StoryManager storyManager)
	{
		this.storyManager = storyManager;
	}

	/***********
	 * PROTECTED
	 *************/

	protected void SetNodeHandler(string nodeName, ProcessStoryNodeHandler handler)
	{
		if (storyManager != null)
		{
			storyManager.SetNodeHandler(nodeName, handler);
			handlersToRemove.Add(nodeName);
		}
	}

	protected virtual void RemoveHandlers()
	{
		for (int i = 0; i < handlersToRemove.Count; ++i)
		{
			storyManager.ClearNodeHandler(handlersToRemove[i]);
		}
		handlersToRemove.Clear();
	}

	private void TryRemoveHandlers()
	{
		if (storyManager != null)
		{
			RemoveHandlers();
		}
	}

	private void OnDestroy()
	{
		TryRemoveHandlers();
	}
}
