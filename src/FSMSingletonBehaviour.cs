/*
 * Combines a scene singleton with a state machine over T, where the struct, IConvertible and
 * IComparable constraints admit enum types. Awake builds the machine from a serialized initial
 * state and hooks its enter and exit events to overridable methods, and Start runs its update
 * coroutine.
 */
using System;
using UnityEngine;
using Framework;

public class FSMSingletonBehaviour<S, T> : SingletonBehaviour<S> where S:MonoBehaviour where T: struct, IConvertible, IComparable
{
    public FSM<T> stateMachine
    {
        private set;
        get;
    }

    [SerializeField]
    private T _initialState;

    public	override void 	Awake ()
    {
        base.Awake();

        stateMachine = new FSM<T>(_initialState);
        stateMachine.onStateEnter += OnStateEnter;
        stateMachine.onStateExit += OnStateExit;
    }

    protected virtual void Start()
    {
        StartCoroutine(stateMachine.UpdateRoutine());
    }

    protected virtual void OnStateEnter(T oldState, T newState)
    {
    }

    protected virtual void OnStateExit(T oldState, T newState)
    {
    }
}
