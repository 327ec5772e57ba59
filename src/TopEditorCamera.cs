/*
 * Only in the editor and outside play mode, keeps this object's camera at editorOrthoSize, and
 * turns itself off once play starts.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TopEditorCamera : MonoBehaviour {
	Camera topCamera;
	
	public float editorOrthoSize = 3.84f;
	
	
	void Update()	
	{
		if(Application.isPlaying == false)
		{
			if(topCamera == null)
				topCamera = GetComponent<Camera>();
			
			if(topCamera.orthographicSize != editorOrthoSize)
				topCamera.orthographicSize = editorOrthoSize;
		}
		else
			enabled = false;
	}
}
