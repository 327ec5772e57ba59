/*
 * Lets any GameObject look up a component by interface type, returning null for a null GameObject.
 */
using UnityEngine;

static public class MonoBehaviourExtensions
{
	static public 	I 					GetInterfaceComponent<I>(this GameObject go) where I: class
	{
		if (go == null)
		{
			return null;
		}
		
		return go.GetComponent(typeof(I)) as I;
	}
}
