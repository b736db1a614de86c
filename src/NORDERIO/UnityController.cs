/*
 * Wraps one connected joystick. The constructor classifies it by its reported name, picks the
 * Input Manager axis names and button KeyCodes for that kind, builds prompt sprite and label
 * tables, and records the 20 KeyCodes that belong to its index. Each UpdateController call polls
 * those keys, reads and clamps the stick axes, reduces the d-pad to one direction and sets
 * AnyButtonWasPressed. DPADPressed and AnyButtonWasPressed are compared against the previous call,
 * so they act as per-frame events when UpdateController runs once per frame. setConnectionState
 * decides whether polling happens at all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDERIO
{
    public class UnityController
    {
        /// <summary>
        /// Direction that became active on the latest UpdateController call; it is none on every
        /// call where the held direction did not change.
        /// </summary>
        private DpadDirection m_DpadDirectionPressed = DpadDirection.none;
        /// <summary>
        /// Direction held as of the latest UpdateController call, kept so the next call can detect
        /// a change.
        /// </summary>
        private DpadDirection m_DpadDirectionHOLD = DpadDirection.none;

        /// <summary>
        /// When true, UpdateController negates both camera components; only the PlayStation branch
        /// sets it.
        /// </summary>
        private bool m_flipCameraAxis = false;
        public ControllerType Type { get; private set; }
        public bool IsConnected { get; private set; }
        public int Index { get; private set; }
        public string Name { get; private set; }
        public bool AnyButtonWasPressed { get; private set; }

        public DpadDirection DPADPressed { get { return m_DpadDirectionPressed; } }
        public DpadDirection DPADHold { get { return m_DpadDirectionHOLD; } }

        public Vector2 MovementAxis { get { return m_movementAxis; } }
        public Vector2 CameraAxis { get { return m_cameraAxis; } }

        public KeyCode OkButton { get; private set; }
        public KeyCode CancelButton { get; private set; }
        public KeyCode JumpButton { get; private set; }
        public KeyCode StartButton { get; private set; }


        /// <summary>
        /// The 20 KeyCodes for this controller's Index, filled at the end of the constructor and
        /// scanned on every update.
        /// </summary>
        private List<KeyCode> m_keysToCheckForInput = new List<KeyCode>();
        /// <summary>
        /// Every instance holds tables for all four pad types, not only its own Type, so lookups
        /// can be made for any of them.
        /// </summary>
        private Dictionary<ControllerType, Dictionary<InputAction, Sprite>> m_inputActionSpriteCollection = new Dictionary<ControllerType, Dictionary<InputAction, Sprite>>();
        private Dictionary<ControllerType, Dictionary<InputAction, string>> m_inputActionNameCollection = new Dictionary<ControllerType, Dictionary<InputAction, string>>();

        // DPAD
        string m_horizontalDpadAxis = string.Empty;
        /// <summary>
        /// These names are read through Input.GetAxis, so each must exist in the project's input
        /// settings or Unity throws on the read.
        /// </summary>
        string m_verticalDpadAxis = string.Empty;

        // MOVEMENT
        Vector2 m_movementAxis = Vector2.zero;
        string m_horizontalMovementAxis = string.Empty;
        string m_verticalMovementAxis = string.Empty;

        // CAMERA Movement
        Vector2 m_cameraAxis = Vector2.zero;
        string m_horizontalCameraAxis = string.Empty;
        string m_verticalCameraAxis = string.Empty;

        /// <summary>
        /// controllerName must not be null, since Contains is called on it. Matching is ordered: a
        /// name containing "Wireless Controller" takes the PlayStation branch even if it also
        /// contains "Xbox", "Pro" is only tested after both, and anything else gets the generic
        /// mappings.
        /// </summary>
        public UnityController(int index, string controllerName)
        {
            Index = index;
            Name = controllerName;
            IsConnected = true; // make true by default, because we sending a connect command only if we where able to add it to the UpdateControllers list.
            AnyButtonWasPressed = false;

            if (Name.Contains("Wireless Controller"))
            {
                Type = ControllerType.PlaystationController;
                m_horizontalDpadAxis = "PlaystationDpadHorizontal";
                m_verticalDpadAxis = "PlaystationDpadVertical";

                m_horizontalMovementAxis = "PlaystationHorizontal";
                m_verticalMovementAxis = "PlaystationVertical";

                m_flipCameraAxis = true;
                m_horizontalCameraAxis = "PlaystationHorizontalLook";
                m_verticalCameraAxis = "PlaystationVerticalLook";

                OkButton = KeyCode.JoystickButton1;
                CancelButton = KeyCode.JoystickButton2;
                StartButton = KeyCode.JoystickButton9;
                // Jump shares the Ok button in every branch, so one press serves both actions.
                JumpButton = KeyCode.JoystickButton1;
            }
            else if (Name.Contains("Xbox") || Name.Contains("XBOX"))
            {
                Type = ControllerType.XboxController;
                m_horizontalDpadAxis = "XboxDpadHorizontal";
                m_verticalDpadAxis = "XboxDpadVertical";

                m_horizontalMovementAxis = "Horizontal";
                m_verticalMovementAxis = "Vertical";

                m_flipCameraAxis = false;
                m_horizontalCameraAxis = "HorizontalLook";
                m_verticalCameraAxis = "VerticalLook";

                OkButton = KeyCode.JoystickButton0;
                CancelButton = KeyCode.JoystickButton1;
                StartButton = KeyCode.JoystickButton7;
                // Unlike m_keysToCheckForInput, the JoystickButtonN codes are not tied to one
                // joystick, so Unity matches that button on any connected pad.
                JumpButton = KeyCode.JoystickButton0;
            }
            else if (Name.Contains("Pro"))
            {
                // This branch is identical to the generic one except for Type, which only changes
                // which prompt table callers pick.
                Type = ControllerType.SwitchController;
                m_horizontalDpadAxis = "XboxDpadHorizontal";
                m_verticalDpadAxis = "XboxDpadVertical";

                m_horizontalMovementAxis = "Horizontal";
                m_verticalMovementAxis = "Vertical";

                m_flipCameraAxis = false;
                m_horizontalCameraAxis = "HorizontalLook";
                m_verticalCameraAxis = "VerticalLook";

                OkButton = KeyCode.JoystickButton0; // + B
                CancelButton = KeyCode.JoystickButton1;
                StartButton = KeyCode.JoystickButton7;
                JumpButton = KeyCode.JoystickButton0; // + B
            }
            else
            { // GENERIC CONTROLLER
                Type = ControllerType.GenericController;
                m_horizontalDpadAxis = "XboxDpadHorizontal";
                m_verticalDpadAxis = "XboxDpadVertical";

                m_horizontalMovementAxis = "Horizontal";
                m_verticalMovementAxis = "Vertical";

                m_flipCameraAxis = false;
                m_horizontalCameraAxis = "HorizontalLook";
                m_verticalCameraAxis = "VerticalLook";

                OkButton = KeyCode.JoystickButton0;
                CancelButton = KeyCode.JoystickButton1;
                StartButton = KeyCode.JoystickButton7;
                JumpButton = KeyCode.JoystickButton0;
            }

            #region generating base collections keyed by controllerType

            // setup sprites
            string basePath = "Controllers/";
            #region Generic
            // Sprites are fetched from UIArtManager once here rather than on each lookup; each
            // path is folder prefix plus button suffix, e.g. Controllers/Generic/Generic_1.
            string genericControllerPath = $"{basePath}Generic/Generic_";
            // set sprites
            Dictionary<InputAction, Sprite> GenericControllerInputActions = new Dictionary<InputAction, Sprite>
            {
                { InputAction.Accept, MonoSingleton<UIArtManager>.Instance.GetSprite($"{genericControllerPath}1") },
                { InputAction.Cancel, MonoSingleton<UIArtManager>.Instance.GetSprite($"{genericControllerPath}2") },
                { InputAction.Start, MonoSingleton<UIArtManager>.Instance.GetSprite($"{genericControllerPath}10") },
                { InputAction.Jump, MonoSingleton<UIArtManager>.Instance.GetSprite($"{genericControllerPath}1") }, // same as accept for special cases
        };
            // set names
            Dictionary<InputAction, string> GenericControllerInputActionNames = new Dictionary<InputAction, string>
            {
                { InputAction.Accept, "1" },
                { InputAction.Cancel, "2" },
                { InputAction.Start, "Start" },
                { InputAction.Jump, "1" },
            };

            // Add would throw on a duplicate key, but each type is added exactly once to
            // dictionaries that start empty.
            m_inputActionSpriteCollection.Add(ControllerType.GenericController, GenericControllerInputActions);
            m_inputActionNameCollection.Add(ControllerType.GenericController, GenericControllerInputActionNames);
            #endregion
            #region PlayStation
            string playstationControllerPath = $"{basePath}Playstation/PS4_";
            // set sprites
            Dictionary<InputAction, Sprite> PlaystationControllerInputActions = new Dictionary<InputAction, Sprite>
            {
                { InputAction.Accept, MonoSingleton<UIArtManager>.Instance.GetSprite($"{playstationControllerPath}Cross") },
                { InputAction.Cancel, MonoSingleton<UIArtManager>.Instance.GetSprite($"{playstationControllerPath}Circle") },
                { InputAction.Start, MonoSingleton<UIArtManager>.Instance.GetSprite($"{playstationControllerPath}Options") },
                { InputAction.Jump, MonoSingleton<UIArtManager>.Instance.GetSprite($"{playstationControllerPath}Cross") }, // same as accept for special cases
            };
            // set names
            Dictionary<InputAction, string> PlaystationControllerInputActionNames = new Dictionary<InputAction, string>
            {
                { InputAction.Accept, "X" },
                { InputAction.Cancel, "O" },
                { InputAction.Start, "Options" },
                { InputAction.Jump, "X" },
            };

            m_inputActionSpriteCollection.Add(ControllerType.PlaystationController, PlaystationControllerInputActions);
            m_inputActionNameCollection.Add(ControllerType.PlaystationController, PlaystationControllerInputActionNames);
            #endregion
            #region Xbox
            string xboxControllerPath = $"{basePath}Xbox/XboxOne_";
            // set sprites
            Dictionary<InputAction, Sprite> XboxControllerInputActions = new Dictionary<InputAction, Sprite>
            {
                { InputAction.Accept, MonoSingleton<UIArtManager>.Instance.GetSprite($"{xboxControllerPath}A") },
                { InputAction.Cancel, MonoSingleton<UIArtManager>.Instance.GetSprite($"{xboxControllerPath}B") },
                { InputAction.Start, MonoSingleton<UIArtManager>.Instance.GetSprite($"{xboxControllerPath}Menu") },
                { InputAction.Jump, MonoSingleton<UIArtManager>.Instance.GetSprite($"{xboxControllerPath}A") }, // same as accept for special cases
            };
            // set names
            Dictionary<InputAction, string> XboxControllerInputActionNames = new Dictionary<InputAction, string>
            {
                { InputAction.Accept, "A" },
                { InputAction.Cancel, "B" },
                { InputAction.Start, "Menu" },
                { InputAction.Jump, "A" },
            };

            m_inputActionSpriteCollection.Add(ControllerType.XboxController, XboxControllerInputActions);
            m_inputActionNameCollection.Add(ControllerType.XboxController, XboxControllerInputActionNames);
            #endregion
            #region Switch
            // Accept and Jump use the B sprite and label and Cancel uses A, matching OkButton
            // being JoystickButton0 in the Switch branch above.
            string switchControllerPath = $"{basePath}Switch/Switch_";
            // set sprites
            Dictionary<InputAction, Sprite> SwitchControllerInputActions = new Dictionary<InputAction, Sprite>
            {
                { InputAction.Accept, MonoSingleton<UIArtManager>.Instance.GetSprite($"{switchControllerPath}B") },
                { InputAction.Cancel, MonoSingleton<UIArtManager>.Instance.GetSprite($"{switchControllerPath}A") },
                { InputAction.Start, MonoSingleton<UIArtManager>.Instance.GetSprite($"{switchControllerPath}Plus") },
                { InputAction.Jump, MonoSingleton<UIArtManager>.Instance.GetSprite($"{switchControllerPath}B") }, // same as accept for special cases
            };
            // set names
            Dictionary<InputAction, string> SwitchControllerInputActionNames = new Dictionary<InputAction, string>
            {
                { InputAction.Accept, "B" },
                { InputAction.Cancel, "A" },
                { InputAction.Start, "+" },
                { InputAction.Jump, "B" },
            };

            m_inputActionSpriteCollection.Add(ControllerType.SwitchController, SwitchControllerInputActions);
            m_inputActionNameCollection.Add(ControllerType.SwitchController, SwitchControllerInputActionNames);
            #endregion
            #endregion
            Debug.Log($"Controller <{index}>: {Type} ({Name}) was just added.");

            // Unity lays out joystick KeyCodes in blocks of 20 per joystick, so a zero-based index
            // picks its block: index 0 gives Joystick1Button0 through Joystick1Button19, and index
            // 1 starts at Joystick2Button0.
            int joystickButtonKeyCode = (int)KeyCode.Joystick1Button0 + (index * 20);
            for (int i = joystickButtonKeyCode; i < joystickButtonKeyCode + 20; i++)
            {
                m_keysToCheckForInput.Add((KeyCode)i);
            }
        }

        /// <summary>
        /// Returns a placeholder such as "Jump: ?" when the type or action has no entry, e.g.
        /// KeyboardAndMouse, which the constructor never adds.
        /// </summary>
        public string GetNameForAction(ControllerType controllerType, InputAction inputAction)
        {
            if (m_inputActionNameCollection.ContainsKey(controllerType) && m_inputActionNameCollection[controllerType].ContainsKey(inputAction))
            {
                return m_inputActionNameCollection[controllerType][inputAction];
            }

            return $"{inputAction}: ?";
        }

        /// <summary>
        /// Returns null in the same cases where GetNameForAction falls back, so callers must handle
        /// a missing sprite.
        /// </summary>
        public Sprite GetSpriteForAction(ControllerType controllerType, InputAction inputAction)
        {
            if (m_inputActionSpriteCollection.ContainsKey(controllerType) && m_inputActionSpriteCollection[controllerType].ContainsKey(inputAction))
            {
                return m_inputActionSpriteCollection[controllerType][inputAction];
            }
            return null;
        }

        /// <summary>
        /// While disconnected it returns before touching any state, so every getter keeps the value
        /// from the last connected update, AnyButtonWasPressed included.
        /// </summary>
        public void UpdateController()
        {
            if (IsConnected == false)
            {
                return;
            }

            #region required inputs were changed?
            // Reset on every call; GetKeyDown is true only on the frame a key goes down, so
            // holding a button does not keep this set.
            AnyButtonWasPressed = false;
            for (int i = 0; i < m_keysToCheckForInput.Count; i++)
            {
                if (Input.GetKeyDown(m_keysToCheckForInput[i]))
                {
                    AnyButtonWasPressed = true;
                    break;
                }
            }

            // Movement Axis  ========================
            m_movementAxis.x = Mathf.Clamp(Input.GetAxis(m_horizontalMovementAxis), -1, 1);
            // Both sticks are clamped to the range -1 to 1 per component before any magnitude
            // check below.
            m_movementAxis.y = Mathf.Clamp(Input.GetAxis(m_verticalMovementAxis), -1, 1);

            // Camera Axis ============================
            m_cameraAxis.x = Mathf.Clamp(Input.GetAxis(m_horizontalCameraAxis), -1, 1);
            m_cameraAxis.y = Mathf.Clamp(Input.GetAxis(m_verticalCameraAxis), -1, 1);

            if (m_flipCameraAxis)
            {
                // Negates x and y together, reading the just-clamped values back through the
                // property.
                m_cameraAxis = -CameraAxis;
            }
            // Dpad Axis ============================
            int horizontalDpad = getDpadDirectionFrom(m_horizontalDpadAxis);
            int verticalDpad = getDpadDirectionFrom(m_verticalDpadAxis);

            DpadDirection currentlyPressed = DpadDirection.none;
            // A diagonal reports its horizontal part, so right plus up yields right.
            if (horizontalDpad != 0)
            {
                // prefer horizontal
                currentlyPressed = (horizontalDpad > 0) ? DpadDirection.right : DpadDirection.left;
            }
            else if (verticalDpad != 0)
            {
                // Positive vertical maps to up and negative to down.
                currentlyPressed = (verticalDpad > 0) ? DpadDirection.up : DpadDirection.down;
            }

            // check for differences
            if (m_DpadDirectionHOLD != currentlyPressed)
            {
                // Any change, including release to none or a direct switch from left to up, is
                // reported once through DPADPressed.
                m_DpadDirectionHOLD = currentlyPressed;
                m_DpadDirectionPressed = currentlyPressed;
            }
            else
            {
                // Holding the same direction, or staying released, leaves DPADPressed at none.
                m_DpadDirectionPressed = DpadDirection.none;
            }

            #region check if any(relevant) input was changed
            // Button presses take priority; otherwise a new d-pad direction, or a stick magnitude
            // of at least 0.25, counts as activity.
            if (AnyButtonWasPressed == false)
            {
                if (m_DpadDirectionPressed != DpadDirection.none)
                {
                    AnyButtonWasPressed = true;
                }
                else
                {
                    // Example: movement (0.2, 0.2) has magnitude about 0.28 and counts, while
                    // (0.15, 0.15) at about 0.21 falls through to the camera check.
                    if (m_movementAxis.magnitude >= 0.25f) AnyButtonWasPressed = true;
                    else
                    {
                        if (m_cameraAxis.magnitude >= 0.25f) AnyButtonWasPressed = true;
                    }
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Turns an axis into -1, 0 or 1 with a dead zone. Values strictly between -treshold and
        /// treshold give 0, so with the default 0.15 a reading of 0.1 gives 0, exactly 0.15 gives 1
        /// and -0.4 gives -1. The calls in UpdateController use both defaults.
        /// </summary>
        private int getDpadDirectionFrom(string axisName, bool flipAxis = false, float treshold = 0.15f)
        {
            float hDirection = Input.GetAxis(axisName);
            if (hDirection > -treshold && hDirection < treshold)
            {
                return 0;
            }
            // Flipping happens after the dead-zone test, so it only swaps the sign of a non-zero
            // result.
            if (flipAxis) hDirection = -hDirection;
            return (hDirection > 0.0f) ? 1 : -1;
        }

        /// <summary>
        /// Only sets the flag and logs; axes and d-pad state are not cleared, and polling resumes
        /// from them on the next connected update.
        /// </summary>
        public void setConnectionState(bool isConnected)
        {
            IsConnected = isConnected;
            Debug.Log($"Controller <{Index}>: {Name} ({Type}) {((IsConnected) ? "reconnected" : "disconnected")}");
        }
    }
}
