/*
 * Defines the input enums for controller families, d-pad directions, emote slots and input
 * actions, plus a block asset type declared outside the namespace.
 */
using UnityEngine;

namespace NORDERIO {
    public enum ControllerType {
        KeyboardAndMouse,

        GenericController, // all the remaining gamepads

        /// <summary>
        /// Console families start at 10, 20 and 30, while the first two members take 0 and 1.
        /// </summary>
        XboxController = 10,

        PlaystationController = 20,

        SwitchController = 30,
    }

    public enum DpadDirection {
        none, 
        up,
        right,
        down,
        left
    }

    public enum SelectedEmote {
        none,
        emote1,
        emote2,
        emote3,
        emote4
    }

    public enum InputAction : int
    {
        None = 0,
        
        #region ButtonActions

        Accept = 1,

        Cancel = 2,

        Start = 3,

        #endregion
        
        Jump = 100,
        
    }
}

public enum BlockAssetType { EMPTY, BLOCK }
