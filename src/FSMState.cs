/*
 * Pairs a state name with an optional update delegate; Update forwards the elapsed time to that
 * delegate, or does nothing when none was given.
 */
using System;

[Serializable]
public class FSMState
{
	public delegate void UpdateDelegate(float timeDelta);

    public string name;

    private UpdateDelegate _updateDelegate = null;

    public FSMState(string stateName, UpdateDelegate del = null)
    {
        name = stateName;
        _updateDelegate = del;
    }

    public void Update(float timeDelta)
    {
        if (_updateDelegate != null)
        {
            _updateDelegate(timeDelta);
        }
    }
}
