/*
 * Turns mouse and touch input over this camera's view into press, drag and release calls on
 * SceneButton components, plus a callback for clicks on empty space. Each frame, Update first
 * raycasts to find the hovered object and then handles one case: multitouch cancels, button up
 * releases or fires the empty-space callback, button down selects and presses, otherwise a held
 * selection gets drag calls. selectedObject links a press to its release, and draggedAmount
 * decides whether a release still counts as a click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Camera))]
public class SceneInput : MonoBehaviour  {

	Camera sceneCamera;

	GameObject hoveredObject;
	GameObject selectedObject;

	bool canSelect;
	bool disableClickOnEmptySpace;

	bool usingTouchscreen;

	public float dragPixels = 5;

	Vector2 lastPos;
	Vector2 lastMousePos;
	public Vector2 lastMousePosition { get { return lastMousePos; } }

	public System.Action onClickedOnEmptySpace;

	float draggedAmount;
	/// <summary>
	/// draggedAmount sums each frame's squared movement, not the square of the total; with
	/// dragPixels 5 the threshold is 25, so three 3-pixel frames (9+9+9=27) count as dragging.
	/// </summary>
	public bool isDragging { get { return draggedAmount >= dragPixels * dragPixels; } }

	public float viewportLeft;
	public float viewportRight = 1;

	public Camera Camera
	{
		get
		{
			if (sceneCamera == null)
			{
				sceneCamera = GetComponent<Camera>();
			}
			
			return sceneCamera;
		}
	}

	public bool CanSelect { get { return canSelect; } }
	public bool UsingTouchscreen { get { return usingTouchscreen; } }

	void Awake()
	{
		sceneCamera = GetComponent<Camera>();
	}

	void Update()
	{
		UpdateRaycast();
		

		if (InputInCameraBounds(Input.mousePosition))
		{
			Vector2 tempMousePos = Input.mousePosition;
			
			if (Input.touchCount > 0)
			{
				usingTouchscreen = true;
			}
			else if(tempMousePos != lastMousePos)
			{
				if(usingTouchscreen) usingTouchscreen = false;
				lastMousePos = tempMousePos;
			}

			// Previous position minus current, so it points opposite to the pointer's motion.
			Vector2 movedAmount = lastPos - tempMousePos;

			
			//handle multitouch
			if (Input.touchCount > 1)
			{
				selectedObject = null;
				draggedAmount = 0;
				// Blocks the empty-space callback on the coming release; only a fresh press clears
				// it again.
				disableClickOnEmptySpace = true;
			}


			//else handle mouseup event, click or drag
			else if (Input.GetMouseButtonUp(0))
			{
				//if hovering over a button
				if (hoveredObject != null)
				{
					// Released fires only when the release lands on the same object that was
					// pressed.
					if (hoveredObject == selectedObject)
					{
						SceneButton sceneButton = hoveredObject.GetComponent<SceneButton>();

						if (sceneButton != null)
						{
							sceneButton.Released();
						}
					}
				}

				//no button was hovered
				else if(!disableClickOnEmptySpace && !isDragging && !IsPointerOverUI())
				{
					if(onClickedOnEmptySpace != null) onClickedOnEmptySpace();
				}
			

				//reset
				selectedObject = null;
				draggedAmount = 0;
			}


			//if not over ui
			else if (Input.GetMouseButtonDown(0) && !IsPointerOverUI())
			{
				

				if (hoveredObject != null)
				{
					selectedObject = hoveredObject;

					SceneButton sceneButton = hoveredObject.GetComponent<SceneButton>();

					if (sceneButton != null)
					{
						sceneButton.Pressed();
					}
				}

				// Zeroed so the press frame adds nothing to draggedAmount below.
				movedAmount = Vector2.zero;
				lastPos = tempMousePos;
			
				disableClickOnEmptySpace = false;
			}
			else if(selectedObject == hoveredObject && selectedObject != null)
			{
				float dragPixelsSquared = dragPixels * dragPixels;

				if(movedAmount.sqrMagnitude >= dragPixelsSquared)
				{
					Vector3 curPos = sceneCamera.ScreenToWorldPoint(tempMousePos);
					Vector3 lastPoint = sceneCamera.ScreenToWorldPoint(lastPos);

					// Previous world point minus current, matching the sign of movedAmount.
					Vector2 worldPosMoved = lastPoint - curPos;

					SceneButton sceneButton = hoveredObject.GetComponent<SceneButton>();

					if (sceneButton != null)
					{
						sceneButton.Drag(worldPosMoved);
					}
				}
			}


			if(Input.GetMouseButton(0))
			{
				draggedAmount += movedAmount.sqrMagnitude;
			}

			lastPos = tempMousePos;
		}
		else
		{
			selectedObject = null;
		}
	}




	void UpdateRaycast()
	{
		if(InputInCameraBounds(Input.mousePosition))
		{
			Ray ray = sceneCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1000, sceneCamera.cullingMask);
		
			if(hit.collider != null)
			{
				hoveredObject = hit.collider.gameObject; 
			}
			else
			{
				hoveredObject = null;
			}
		}
	}




	//returns true if input is over UI
	public bool IsPointerOverUI()
	{
		if(!Application.isMobilePlatform && EventSystem.current.IsPointerOverGameObject())
		{
			return true;
		}

		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.touches[i];

			if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) continue;

			if(EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				return true;
			}
		}

		return false;
	}



	public void SetCanSelect(bool canSelect)
	{
		this.canSelect = canSelect;

		if (!canSelect)
		{
			hoveredObject = null;
			selectedObject = null;
		}
	}

	public bool InputInCameraBounds(Vector3 inputPos)
	{
		// Bounds are exclusive; with pixelWidth 800 and viewportRight 0.5, x must lie strictly
		// between 0 and 400.
		return inputPos.x > 0
			&& inputPos.x < sceneCamera.pixelWidth * viewportRight
			&& inputPos.y > 0
			&& inputPos.y < sceneCamera.pixelHeight;
			
	}
}
