/*
 * Carries no behaviour; both Unity callbacks are empty.
 */
using UnityEngine;

public class PachinkoBinSeparator : MonoBehaviour
{
	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
