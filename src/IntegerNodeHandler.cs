/*
 * Registers a node that produces a random integer from bounds stored in the node's data and emits
 * it on "number".
 */
using UnityEngine;
using FullSerializer;

public class IntegerNodeHandler
{
	public IntegerNodeHandler()
	{
	
	}

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "randomNumberInteger", RandomNumberHandler );
    }

    public void RandomNumberHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        int min = (int)nodeData.AsDictionary[ "data" ].AsDictionary[ "min" ].AsInt64;
        int max = (int)nodeData.AsDictionary[ "data" ].AsDictionary[ "max" ].AsInt64;

        // Unity's integer Random.Range excludes max, so min 1 and max 6 yields a value from 1 to
        // 5.
        int randVal = Random.Range( min, max );
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "number", "integer", new fsData(randVal));
        context.PopCallStack();
    }
}
