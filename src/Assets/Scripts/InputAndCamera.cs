/*
 * Turns mouse or touch input into horizontal camera panning, wheel scrolling, inertial sliding and
 * raycast taps, and handles the Escape/back key. Update detects press and release edges through
 * mouseButtonPressed and drags the camera by the pointer's pixel change between frames. It stores
 * that change as a slide speed, which FixedUpdate steps down by one unit each physics step. A
 * release that stays within the tap tolerance of the press point becomes a click. Every camera
 * move is clamped between bounds derived from the two border objects and the camera's half width.
 */
using UnityEngine;

public class InputAndCamera : MonoBehaviour
{
#region Fields

	public int MouseWheelSpeed;
	public float CameraInertionSpeed;

	private int mapBoundMin;
	private int mapBoundMax;
	
	private bool mouseButtonPressed;
	private float mouseWheel;
	private Vector2 resolution;
	private Vector3 lastMousePosition = Vector3.zero;
	private int cameraInertion;
	private Vector3 clickStartMousePosition;

#endregion

#region Methods


// Update camera limits
	private void ResolutionChanged()
	{
		resolution.x = Screen.width;
		resolution.y = Screen.height;

// Get camera half width
		float cameraOrthographicSize = Camera.main.camera.orthographicSize;
		// Orthographic size is half the view height in world units; multiplying it by the aspect
		// ratio gives half the width. The multiplication comes first so the division happens in
		// floating point rather than as int/int. For example, size 5 at 1920x1080 gives about 8.9.
		float cameraHalfOrthographicWidth = cameraOrthographicSize * Screen.width/Screen.height;

// Calculate camera boundaries
		mapBoundMax = (int)(GameController.CommonLibrary.BorderOfBase.transform.position.x - cameraHalfOrthographicWidth);
		// Bounds are truncated to int and keep the view edges inside both borders: the upper bound
		// comes from the base border and the lower bound from the attackers' border.
		mapBoundMin = (int)(GameController.CommonLibrary.AttackersBorder.transform.position.x + cameraHalfOrthographicWidth);
	}

	private void Awake()
	{
		mouseButtonPressed = false;
		resolution = new Vector2(Screen.width, Screen.height);
		ResolutionChanged();
		// The camera starts at the upper bound, next to the base border.
		Camera.main.transform.position = new Vector3(mapBoundMax,
			Camera.main.transform.position.y, Camera.main.transform.position.z);
	}

	private void EscapePressed()
	{
		// Each press handles only the first open state in this priority order. When none of them
		// applies, the settings panel is toggled.
		UIController uiController = GameController.UIController;

// back to main menu

		if(uiController.EndLevelPanel.activeSelf)
		{
			Application.LoadLevel("MainMenu");
			return;
		}

// close factory

		if(uiController.Factory.activeSelf)
		{
			uiController.Factory.SetActive(false);
			return;
		}

// close exit confirmation

		if(uiController.CofirmationPanel.activeSelf)
		{
			uiController.CofirmationPanel.SetActive(false);
			return;
		}

// cancel defender movement

		if(GameController.AllUnits.MovingDefender != null)
		{
			GameController.AllUnits.MovingDefender.CancelOrder();
			GameController.AllUnits.MovingDefender.Button.ResetDefenderSprite();
			GameController.AllUnits.MovingDefender = null;
			return;
		}

// close orders

		if(GameController.UIController.Orders.activeSelf)
		{
			GameController.UIController.Orders.SetActive(false);
			return;
		}

// open settings

		uiController.SettingsPanel.SetActive(!GameController.UIController.SettingsPanel.activeSelf);
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			EscapePressed();
		}

		// While time is paused, only the Escape handling above runs; panning, clicks and
		// resolution checks are skipped.
		if(Time.timeScale == 0)
			return;

// Check screen resolution and change camera limits
		if(Screen.width!=resolution.x || Screen.height!=resolution.y)
		{
			ResolutionChanged();
		}
// Process mouse button state
		if(Input.GetMouseButton(0) && !mouseButtonPressed)
		{
			MouseDown();
		}

		if(!Input.GetMouseButton(0) && mouseButtonPressed)
		{
			MouseUp();
		}
// change camera position while mouse button pressed
		if(mouseButtonPressed && lastMousePosition!=Vector3.zero)
		{
			// A per-frame move smaller than the tap tolerance on both axes is ignored, so a steady
			// tap does not jitter the camera.
			if(Mathf.Abs(lastMousePosition.x - Input.mousePosition.x)>GameController.TapErrorPixelSize || Mathf.Abs(lastMousePosition.y - Input.mousePosition.y)>GameController.TapErrorPixelSize)
			{
				// Adds the pointer's pixel change directly to the world x position, in the
				// opposite direction: dragging left scrolls the view right.
				Camera.main.transform.position = new Vector3(Mathf.Clamp(Camera.main.transform.position.x+(lastMousePosition.x-Input.mousePosition.x),mapBoundMin, mapBoundMax), 
					Camera.main.transform.position.y, Camera.main.transform.position.z);
				// The drag delta divided by CameraInertionSpeed and truncated becomes the slide
				// speed. For example, a 30 pixel move with speed 10 gives 3. This value is kept
				// after release.
				cameraInertion = (int)((lastMousePosition.x - Input.mousePosition.x) / CameraInertionSpeed);
			}
		}
// change camera position while moving mouse wheel
		mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		if(mouseWheel!=0.0f)
		{
			Camera.main.transform.position = new Vector3(Mathf.Clamp(Camera.main.transform.position.x+mouseWheel*MouseWheelSpeed,mapBoundMin, mapBoundMax), 
				Camera.main.transform.position.y, Camera.main.transform.position.z);
		}
// remember last mouse position
		if(mouseButtonPressed)
		{
			lastMousePosition = Input.mousePosition;
		}
	}

	private void FixedUpdate()
	{
// change camera position due to slide
		if(cameraInertion!=0 && Time.timeScale != 0)
		{
			Camera.main.transform.position = new Vector3(Mathf.Clamp(Camera.main.transform.position.x + cameraInertion, mapBoundMin, mapBoundMax), 
				Camera.main.transform.position.y, Camera.main.transform.position.z);
			// Moves the speed one unit toward zero, since abs(v)/v is its sign. A speed of 3 moves
			// the camera 3, then 2, then 1, and then stops.
			cameraInertion -= (Mathf.Abs(cameraInertion))/(cameraInertion);
		}
	}

	private void MouseDown()
	{
		mouseButtonPressed = true;
		clickStartMousePosition = Input.mousePosition;
	}

	private void MouseUp()
	{
		mouseButtonPressed = false;
		lastMousePosition = Vector3.zero;

		// check for mouse click or mouse slide
		if(Mathf.Abs(clickStartMousePosition.x - Input.mousePosition.x)<=GameController.TapErrorPixelSize)
		{
			if(Mathf.Abs(clickStartMousePosition.y - Input.mousePosition.y)<=GameController.TapErrorPixelSize)
			{
				MouseClick();
			}
		}
		
	}

	private void MouseClick()
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
		{
// place defender
			if(GameController.AllUnits.MovingDefender != null)
			{
				Instantiate(GameController.FXController.Waypoint, hit.point + GameController.FXController.Waypoint.transform.position, GameController.FXController.Waypoint.transform.rotation);
				GameController.AllUnits.SelectDefenderMovementPoint(hit.point);
			}
			else
			{
// unlock defender
				Defender defender = hit.collider.gameObject.GetComponent<Defender>();
				if(defender!=null)
				{
					defender.MouseClick();
				}
				else
				{
// open defender building factory
					BuildingPlace buildingPlace = hit.collider.gameObject.GetComponent<BuildingPlace>();
					if(buildingPlace != null)
					{
						buildingPlace.MouseClick();
					}
				}
			}
		}
	}

#endregion
}
