/*
 * Provides base classes for single-instance objects: a lazily constructed plain class, a scene
 * component that keeps the first instance to wake, an asset loaded from Resources, and a component
 * that creates itself under a persistent GameObject. Each class keeps its instance in a static
 * field per closed generic type, so every T has its own. A MonoBehaviour base adds component
 * lookups by interface type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


#region MonoBehaviourBase
public class MonobehaviourBase : MonoBehaviour
{
	
	public		I 		GetInterfaceComponent<I>() where I:class
	{	
		return GetComponent(typeof(I)) as I;
	}
	
	static public	List<I> FindObjectsOfInterface<I>() where I : class 
    {
        // Searches every loaded active MonoBehaviour and queries its GameObject for I, so the cost
        // grows with the size of the scene.
        MonoBehaviour[] monoBehaviours = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
        List<I> list = new List<I>();
 
        foreach(MonoBehaviour behaviour in monoBehaviours)
        {
	        I component = behaviour.GetComponent(typeof(I)) as I;
			if (component != null)
			{
		        list.Add(component);
			}
        }
		
        return list;
    }
}
#endregion

#region Singleton

// Singletons are one instance per program
public abstract class Singleton<T> where T : class, new()
{
    protected static T _instance;
	
    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = new T();
 
            return _instance;
        }
    }
}
#endregion

#region SingletonBehaviour

// Singleton behaviours, some scene elements are unique or modify a unique
public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;
	
    public static T instance
    {
        get
        {
            // Null until some instance has run Awake; nothing is created here.
            return _instance;	
        }
    }
	
	public static bool	hasInstance
	{
		get
		{
			return _instance != null;
		}
	}
	
	public virtual void Awake()
	{
		// The first component to run Awake becomes the instance, and any later one destroys its
		// whole GameObject. Subclasses that override Awake need to call base.Awake to register.
		if (_instance == null)
		{
			_instance = this as T;
		}
		else
		{
            UnityEngine.Object.Destroy(gameObject);
            return;
		}
		
	}
	
	public virtual void OnDestroy()
	{
		// Only the registered instance clears the field, so a destroyed duplicate does not unset
		// the live one.
		if (_instance == this)
		{
			_instance = null;
		}
	}
}

// Singleton scriptable object
public abstract class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
{
	protected static T _instance;
	
	public static T instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			
			// Loads the asset named exactly after the type from a Resources folder; on failure the
			// field stays null, so the next read retries the load.
			_instance = Resources.Load(typeof(T).Name,typeof(T)) as T;

			if (_instance == null)
			{
				DebugUtils.LogError("Error getting the " + typeof(T).Name + " resource" );
			}
				
			return _instance;
		}
	}
}

#endregion
	
#region AutoSingletonBehaviour
// Auto singleton behaviours
public abstract class AutoSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// The _instance.
    /// </summary>
    protected static T _instance;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                // In the editor outside play mode, nothing is created and null is returned.
                if (!Application.isEditor || Application.isPlaying)
                {
                    CreateInstance();
                }
            }
			
            return _instance;
        }
    }

	public static bool	hasInstance
	{
		get
		{
			return _instance != null;
		}
	}
	
	
    /// <summary>
    /// Ensures the instance exists if one isn't already present
    /// </summary>
    public static void EnsureInstanceExists()
    {
        if (_instance == null)
        {
            if (!Application.isEditor || Application.isPlaying)
            {
                CreateInstance();
            }
        }
    }
	
    /// <summary>
    /// Create an instance
    /// </summary>
    private static void CreateInstance()
    {
        // We attach to a GameObject named _Singletons, because we need a parent
        // GameObject for the MonoBehaviour singleton.

        GameObject aObj = GameObject.Find("_Singletons");
        // An existing parent is reused; a newly created one is marked DontDestroyOnLoad, so
        // singletons parented under it survive scene loads.
        if (aObj == null)
        {
            aObj = new GameObject("_Singletons");
            DontDestroyOnLoad(aObj);
        }
        GameObject aImplementationObject = new GameObject("" + typeof(T));
        aImplementationObject.transform.parent = aObj.transform;

        // AddComponent runs Awake right away, and Awake already registers this component; this
        // assignment stores the same reference.
        _instance = aImplementationObject.AddComponent<T>();
    }

    /// <summary>
    /// Awake override
    /// </summary>
    public virtual void Awake()
    {
		if (_instance == null)
		{
			_instance = this as T;
		}
		else
		{
            UnityEngine.Object.Destroy(gameObject);
            return;
		}
		
	}

    /// <summary>
    /// OnDestroy override
    /// </summary>
    public virtual void OnDestroy()
    {
		if (_instance == this)
		{
            // During play, destroying the registered instance also destroys its GameObject, and
            // clearing the field lets the next read of instance create a new one.
            if (Application.isPlaying && (_instance != null))
            {
                UnityEngine.Object.Destroy(_instance.gameObject);
            }
			
			_instance = null;
		}
	}
}
#endregion
