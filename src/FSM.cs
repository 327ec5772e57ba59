using System;
using System.Collections;

/// <summary>
/// A state machine over an enum of states. Setting state asks for a change; UpdateRoutine, run as
/// a coroutine, makes the change on its next frame: onStateExit for the old state, then
/// onStateEnter for the new one, both given (old state, new state). On its first frame it enters
/// the initial state.
/// </summary>
public class FSM<T> where T : struct, IConvertible, IComparable
{
    public event Action<T, T> onStateEnter;
    public event Action<T, T> onStateExit;

    private T currentState;
    private T requestedState;

    public FSM(T initialState)
    {
        currentState = initialState;
        requestedState = initialState;
    }

    public T state
    {
        get { return currentState; }
        set { requestedState = value; }
    }

    public IEnumerator UpdateRoutine()
    {
        if (onStateEnter != null)
        {
            onStateEnter(currentState, currentState);
        }

        while (true)
        {
            if (requestedState.CompareTo(currentState) != 0)
            {
                T oldState = currentState;
                T newState = requestedState;

                if (onStateExit != null)
                {
                    onStateExit(oldState, newState);
                }

                currentState = newState;

                if (onStateEnter != null)
                {
                    onStateEnter(oldState, newState);
                }
            }

            yield return null;
        }
    }
}
