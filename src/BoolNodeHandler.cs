/*
 * Registers three boolean story nodes: invert, and, or. Each handler reads its operands from
 * inputData under "in", or under "a" and "b". It writes the result to the output variable
 * described by the first entry of the node's "outputs" list, using that entry's name and type. It
 * then pops the story call stack.
 */
using FullSerializer;

public class BoolNodeHandler {
    public void Setup(StoryManager storyManager) {
        storyManager.SetNodeHandler("boolInvert", InvertBoolHandler);
        storyManager.SetNodeHandler("bool_and", AndBoolHandler);
        storyManager.SetNodeHandler("bool_or", OrBoolHandler);
    }

    public void InvertBoolHandler(StoryContext context, fsData nodeData, fsData inputData) {
        bool boolValueIn = inputData.AsDictionary["in"].AsBool;
        bool invBoolValue = !boolValueIn;

        // Only the first declared output is used, so a node definition must list at least one
        // output for this index to exist.
        fsData outputData = nodeData.AsDictionary["outputs"].AsList[0];
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, outputData.GetDictionaryString("name"), outputData.GetDictionaryString("type"), new fsData(invBoolValue));

        context.PopCallStack();
    }

    public void AndBoolHandler(StoryContext context, fsData nodeData, fsData inputData) {
        bool boolA = inputData.AsDictionary["a"].AsBool;
        bool boolB = inputData.AsDictionary["b"].AsBool;

        // Both operands are read from the inputs before they are combined, so the node needs both
        // "a" and "b" present even when "a" alone would decide the result.
        bool outputValue = boolA && boolB;

        fsData outputData = nodeData.AsDictionary["outputs"].AsList[0];
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, outputData.GetDictionaryString("name"), outputData.GetDictionaryString("type"), new fsData(outputValue));
        context.PopCallStack();
    }

    public void OrBoolHandler(StoryContext context, fsData nodeData, fsData inputData) {
        bool boolA = inputData.AsDictionary["a"].AsBool;
        bool boolB = inputData.AsDictionary["b"].AsBool;

        bool outputValue = boolA || boolB;

        fsData outputData = nodeData.AsDictionary["outputs"].AsList[0];
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, outputData.GetDictionaryString("name"), outputData.GetDictionaryString("type"), new fsData(outputValue));
        context.PopCallStack();
    }
}
