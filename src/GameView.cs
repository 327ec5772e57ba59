/*
 * Holds sort, map-building, fast-forward, voice and text-size view settings as public fields that
 * FullSerializer reads and writes, with GameViewProcessor run after each deserialization,
 * deferring to the base processor.
 */
using System;
using FullSerializer;

#region View Data

[fsObject(Processor = typeof(GameViewProcessor))]
public class GameView
{
	public int DirectorySortType = 3;
	public bool DirectorySortAscending = false;

	public bool canClickMapToBuild = false;
	public bool fastForwardUnlocked = false;

	public bool largeTextMode = false;
	public int largeTextSize = 26;
	public int defaultTextSize = 20;
    public bool useKittyVO = true;
}
public class GameViewProcessor : fsObjectProcessor
{
	public override void OnAfterDeserialize(Type storageType, object instance)
	{
		base.OnAfterDeserialize(storageType, instance);
	}
}

#endregion
