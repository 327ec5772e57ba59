/*
 * Two story node handler delegates sharing context, node data and input parameters; the second
 * returns bool.
 */
using FullSerializer;

public delegate void ProcessStoryNodeHandler(StoryContext context, fsData nodeData, fsData inputData);

public delegate bool ProcessStoryNodeHandlerBool(StoryContext context, fsData nodeData, fsData inputData);
