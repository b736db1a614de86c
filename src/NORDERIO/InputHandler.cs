/*
 * Tracks whether the player is using keyboard and mouse or a game controller, and answers input
 * queries for whichever is active. A single persistent instance is created on first access and
 * builds the list of keyboard and mouse key codes. From then on, Update rescans joysticks about
 * once a second and polls every known controller each frame. The most recent input decides the
 * active device: a keyboard or mouse key press switches back from a controller, and a button press
 * on another controller switches to that one. Type changes fire OnControllerChanged and reapply
 * cursor lock and visibility.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NORDERIO
{
	/// <summary>
	/// This component checks the current connected controllers.
	/// Returns improved information about connected controllers and button input.
	/// </summary>
	public class InputHandler : MonoBehaviour
	{
		#region Singleton

		private static InputHandler m_instance;
		/// <summary>
		/// Set once Initialize runs, so Instance never creates a second object even if the first is
		/// destroyed; it then returns null.
		/// </summary>
		private static bool m_everInitialized = false;

		/// <summary>
		/// Resets the statics when play mode starts, so a fresh instance is created even when
		/// static state survives between play sessions.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		static void InitOnPlayMode()
		{
			m_everInitialized = false;
			m_instance = null;
		}

		public static InputHandler Instance
		{
			get
			{
				if (m_instance == null && !m_everInitialized)
				{
					GameObject gameObject = new GameObject("InputHandler");
					m_instance = gameObject.AddComponent<InputHandler>();
					m_instance.Initialize();
				}
				return m_instance;
			}
		}

		public void Initialize()
		{
			DontDestroyOnLoad(gameObject);

			// Casts each integer from Backspace up to, but not including, Mouse6 to a KeyCode, so
			// Mouse6 itself is left out and every value in the range is added whether or not it
			// names a key.
			int keycodeIdStart = (int)KeyCode.Backspace;
			int keycodeIdEnd = (int)KeyCode.Mouse6;

			// Joystick buttons (from 330 on) are not enumerated.
			for (int i = keycodeIdStart; i < keycodeIdEnd; i++)
			{
				try
				{
					KeyCode keyCode = (KeyCode)i;
					m_keyboardAndMouseInputs.Add(keyCode);
				}
				catch
				{
				}
			}

			m_everInitialized = true;

			CurrentControllertype = ControllerType.KeyboardAndMouse;

			// The timer starts at 1, so this first call scans joysticks at once instead of waiting
			// a second.
			updateControllers();
			UpdateSensitivitySettings();
		}

		#endregion

		#region Controls

		public ControllerType CurrentControllertype;

		public string GetControllerName()
		{
			switch (CurrentControllertype)
			{
				case ControllerType.KeyboardAndMouse:
					{
						return "Keyboard And Mouse";
					}
				default:
					{
						// Precondition: m_currentController is set whenever the type isn't
						// KeyboardAndMouse; this class clears it only alongside switching back to
						// KeyboardAndMouse.
						return this.m_currentController.Name + string.Format("( {0} )", this.m_currentController.Type);
					}
			}
		}

		public string GetControllerTypeName(ControllerType controllerType)
		{
			switch (controllerType)
			{
				case ControllerType.KeyboardAndMouse:
					return "Keyboard & Mouse";
				case ControllerType.GenericController:
					return "Generic";
				case ControllerType.XboxController:
					return "Xbox";
				case ControllerType.PlaystationController:
					return "Playstation";
				case ControllerType.SwitchController:
					return "Switch";
				default:
					return "Unknown";
			}
		}

		public void SetControllerOverrideGlyphs(ControllerType controllerType)
		{
			Debug.Log("InputHandler.SetControllerOverrideGlyphs(): " + controllerType);
			this.OverrideControllerGlyphs = controllerType;
			// Listeners receive the override type here rather than the current device type.
			OnControllerChanged?.Invoke(controllerType);
		}

		public UnityEngine.Sprite GetControllerActionSprite(InputAction inputAction)
		{
			// With keyboard and mouse, only Jump has a sprite; every other action yields null.
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				switch (inputAction)
				{
					case InputAction.Jump:
						return MonoSingleton<UIArtManager>.Instance.GetSprite("Controllers/PC/Space");
					default:
						return null;
				}
			}
			else
			{
				// Passes OverrideControllerGlyphs, which defaults to Xbox, along with the action
				// instead of the active controller type.
				return this.m_currentController.GetSpriteForAction(this.OverrideControllerGlyphs, inputAction);
			}
		}

		public string GetControllerActionName(InputAction inputAction)
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				switch (inputAction)
				{
					case InputAction.Accept:
						return string.Empty;
					case InputAction.Cancel:
						return string.Empty;
					case InputAction.Start:
						return string.Empty;
					case InputAction.Jump:
						return "Spacebar";
					default:
						// Actions with no keyboard label come back as the action's name followed
						// by ": ?".
						return string.Format("{0}: ?", inputAction);
				}
			}
			else
			{
				return this.m_currentController.GetNameForAction(this.OverrideControllerGlyphs, inputAction);
			}
		}

		/// <summary>
		/// Controllers keyed by joystick index; the list holds the same objects in discovery order
		/// and is what gets polled each frame. Entries are never removed, only marked disconnected.
		/// </summary>
		private Dictionary<int, UnityController> m_controllerDictionary = new Dictionary<int, UnityController>();
		private List<UnityController> m_foundControllers = new List<UnityController>();

		private List<KeyCode> m_keyboardAndMouseInputs = new List<KeyCode>();

		private void updateControllers()
		{
			this.m_controllerTimer += Time.deltaTime;

			if (this.m_controllerTimer >= 1f)
			{
				// Looking for connected controllers.
				this.m_controllerTimer = 0f;
				string[] joistickArray = Input.GetJoystickNames();

				if (joistickArray != null && joistickArray.Length > 0)
				{
					for (int i = 0; i < joistickArray.Length; i++)
					{
						// An empty name from GetJoystickNames marks a slot with nothing attached.
						bool isControllerConnected = !string.IsNullOrEmpty(joistickArray[i]);

						// Creating controller for a first time.
						if (!this.m_controllerDictionary.ContainsKey(i))
						{
							if (isControllerConnected)
							{
								UnityController controller = new UnityController(i, joistickArray[i]);

								this.m_controllerDictionary.Add(i, controller);
								this.m_foundControllers.Add(this.m_controllerDictionary[i]);
							}
							else
							{
								// Empty slots never seen before get no controller object.
								continue;
							}
						}

						// Update connection state.
						var existingController = this.m_controllerDictionary[i];

						if (existingController.IsConnected != isControllerConnected)
						{
							existingController.setConnectionState(isControllerConnected);

							if (this.m_currentController == existingController && !isControllerConnected)
							{
								Debug.Log(string.Format("Current controller {0} ({1}) disconnected!", existingController.Name, existingController.Type));
								this.m_currentController = null;
								this.setControllerType(ControllerType.KeyboardAndMouse);
							}
						}
					}
				}
			}

			// Detected pressed buttons.
			for (int i = 0; i < this.m_foundControllers.Count; i++)
			{
				this.m_foundControllers[i].UpdateController();
			}

			// One check of keyboard - for establishing control type.
			if (this.keyboardOrMouseInput() && m_currentController != null)
			{
				this.m_currentController = null;
				this.setControllerType(ControllerType.KeyboardAndMouse);
			}
			else
			{
				for (int i = 0; i < this.m_foundControllers.Count; i++)
				{
					// Check controller key presses to make changes in the Controller Type.
					if (this.m_foundControllers[i].AnyButtonWasPressed && this.m_foundControllers[i] != this.m_currentController)
					{
						this.m_currentController = this.m_foundControllers[i];

						Debug.Log("controller changed by pressing input on controller: " + m_currentController.Name);
						this.setControllerType(this.m_currentController.Type);

						break;
					}
				}
			}
		}

		/// <summary>
		/// Accumulates frame time; the joystick scan runs when it reaches 1 second and then resets
		/// it to 0.
		/// </summary>
		private float m_controllerTimer = 1f;

		private bool keyboardOrMouseInput()
		{
			for (int i = 0; i < this.m_keyboardAndMouseInputs.Count; i++)
			{
				// GetKeyDown fires only on the press frame, so a held key counts once.
				if (Input.GetKeyDown(this.m_keyboardAndMouseInputs[i]))
				{
					return true;
				}
			}
			return false;
		}

		private void setControllerType(ControllerType controllerType)
		{
			// Same-type changes are ignored, so switching between two controllers of one type
			// changes m_currentController without firing OnControllerChanged.
			if (this.CurrentControllertype == controllerType)
				return;

			Debug.Log("controller type changed to: " + controllerType);

			this.CurrentControllertype = controllerType;
			OnControllerChanged?.Invoke(CurrentControllertype);

			updateMouseState();
		}

		public System.Action<ControllerType> OnControllerChanged;

		private bool m_activeGameplay = false;

		public void SetActiveGameplayState(bool state)
		{
			m_activeGameplay = state;
			updateMouseState();
		}

		/// <summary>
		/// Active gameplay locks and hides the cursor; otherwise it is unlocked and shown.
		/// Controller type changes reapply this too.
		/// </summary>
		private void updateMouseState()
		{
			if (m_activeGameplay)
			{
				showMouseCursor(false);
			}
			else
			{
				showMouseCursor(true);
			}
		}

		private void showMouseCursor(bool isVisible)
		{
			Cursor.lockState = isVisible ? CursorLockMode.None : CursorLockMode.Locked;
			Cursor.visible = isVisible;
		}

		private int m_currentMouseSensitivity = 2;
		/// <summary>
		/// Sensitivity levels index these arrays; the default level 2 maps to 1x, level 4 to 1.5x.
		/// </summary>
		private float[] m_mouseSensitivityModifiers = new float[] { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
		private int m_currentGamepadSensitivity = 2;
		private float[] m_gamepadSensitivityModifiers = new float[] { 0.5f, 0.75f, 1f, 1.25f, 1.5f };

		private UnityController m_currentController;

		private void Update()
		{
			updateControllers();
		}

		public bool GetStartButtonInput()
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
				return false;

			// Start, OK and Cancel report only the frame the button goes down, and always return
			// false on keyboard and mouse.
			return Input.GetKeyDown(m_currentController.StartButton);
		}

		public bool GetOkButtonInput()
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
				return false;

			return Input.GetKeyDown(m_currentController.OkButton);
		}

		public bool GetCancelButtonInput()
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
				return false;

			return Input.GetKeyDown(m_currentController.CancelButton);
		}

		public bool GetJumpInput()
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				// Jump uses GetKey, so it stays true for as long as the key or button is held.
				return (Input.GetKey(KeyCode.Space));
			}
			return Input.GetKey(m_currentController.JumpButton);
	}

		public SelectedEmote GetEmoteInput()
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				// Checked in order 1 to 4, so holding several keys returns the lowest.
				if (Input.GetKey(KeyCode.Alpha1))
				{
					return SelectedEmote.emote1;
				}
				else if (Input.GetKey(KeyCode.Alpha2))
				{
					return SelectedEmote.emote2;
				}
				else if (Input.GetKey(KeyCode.Alpha3))
				{
					return SelectedEmote.emote3;
				}
				else if (Input.GetKey(KeyCode.Alpha4))
				{
					return SelectedEmote.emote4;
				}
				else
					return SelectedEmote.none;
			}
			else
			{
				DpadDirection direction = GetDpadDirection();
				// D-pad up, right, down and left map to emotes 1 to 4.
				switch (direction)
				{
					case DpadDirection.up:
						return SelectedEmote.emote1;
					case DpadDirection.right:
						return SelectedEmote.emote2;
					case DpadDirection.down:
						return SelectedEmote.emote3;
					case DpadDirection.left:
						return SelectedEmote.emote4;
				}
			}
			return SelectedEmote.none;
		}

		public DpadDirection GetDpadDirection(bool allowArrowKeys = false)
		{
			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				// Arrow keys count only when the caller opts in, and only on the frame they go
				// down; up wins over right, down and left.
				if (allowArrowKeys)
				{
					if (Input.GetKeyDown(KeyCode.UpArrow))
					{
						return DpadDirection.up;
					}
					if (Input.GetKeyDown(KeyCode.RightArrow))
					{
						return DpadDirection.right;
					}
					if (Input.GetKeyDown(KeyCode.DownArrow))
					{
						return DpadDirection.down;
					}
					if (Input.GetKeyDown(KeyCode.LeftArrow))
					{
						return DpadDirection.left;
					}
				}

				return DpadDirection.none;
			}

			return m_currentController.DPADPressed;
		}

		public Vector2 GetMovementInput()
		{
			Vector2 movementInput = Vector2.zero;

			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				// Opposite keys don't cancel: left beats right and up beats down. Axes aren't
				// normalized, so W with D gives (1, 1).
				if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
				{
					movementInput.x = -1;
				}
				else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
				{
					movementInput.x = 1;
				}

				if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
				{
					movementInput.y = 1;
				}
				else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
				{
					movementInput.y = -1;
				}
			}
			else
			{
				movementInput = m_currentController.MovementAxis;
			}

			return movementInput;
		}

		public void UpdateSensitivitySettings()
		{
			// Stored values are levels 0 to 4 into the modifier arrays; a missing key keeps the
			// current level.
			m_currentGamepadSensitivity = PlayerPrefs.GetInt("CONTROLLER_SENSITIVITY", m_currentGamepadSensitivity);
			m_currentMouseSensitivity = PlayerPrefs.GetInt("MOUSE_SENSITIVITY", m_currentMouseSensitivity);
		}

		public void GetCameraInput(ref Vector2 cameraInput, ref float sensitivity, bool ignoreMouse = false)
		{
			// The vector is always zeroed first, but sensitivity is only written when input is
			// read; with ignoreMouse it keeps the caller's value.
			cameraInput = Vector2.zero;

			if (CurrentControllertype == ControllerType.KeyboardAndMouse)
			{
				if (!ignoreMouse) // When the mouse is locked we need to be able to ignore its input.
				{
					cameraInput.x = Input.GetAxis("Mouse X");
					cameraInput.y = Input.GetAxis("Mouse Y");
					// E.g. a MOUSE_SENSITIVITY of 3 gives a modifier of 1.25.
					sensitivity = m_mouseSensitivityModifiers[m_currentMouseSensitivity];
				}
			}
			else
			{
				cameraInput = m_currentController.CameraAxis;
				sensitivity = m_gamepadSensitivityModifiers[m_currentGamepadSensitivity];
			}
		}
		#endregion

		// Override any glyphs regardless of the controller type.
		public ControllerType OverrideControllerGlyphs = ControllerType.XboxController;
	}
}
