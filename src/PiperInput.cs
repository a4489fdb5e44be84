/*
 * Maps each game action to a rebindable keyboard or mouse bind and answers held,
 * pressed-this-tick, scroll and movement queries against those binds. Defaults are set in field
 * initialisers and can be replaced by name through LoadBindings, while TryCaptureBind turns the
 * next key or mouse press into a new bind. Press edges and scroll read InputFixed when called
 * inside a fixed timestep and Unity's Input otherwise; PiperGame feeds InputFixed with
 * accumulateUpdate each Update and advances it with update at the end of each FixedUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equality compares all three fields, including the one the type does not use, so both binds must
/// leave the unused field at its default zero to compare equal.
/// </summary>
public struct PiperInputBind : IEquatable<PiperInputBind>
{
    public PiperInputType type;
    public int mouseButtonIndex;
    public KeyCode keyboardButtonCode;
    public bool Equals(PiperInputBind other) => type == other.type && mouseButtonIndex == other.mouseButtonIndex && keyboardButtonCode == other.keyboardButtonCode;

    public override bool Equals(object obj) => obj is PiperInputBind other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(type, mouseButtonIndex, keyboardButtonCode);
}

public class PiperInput
{
    public bool GetPrimaryAction() => GetBind(primary);
    public bool GetPrimaryActionDown() => GetBindDown(primary);
    public bool GetSecondaryAction() => GetBind(secondary);
    public bool GetSecondaryActionDown() => GetBindDown(secondary);
    public bool GetModifier() => GetBind(modifier);
    public bool GetJump() => GetBind(jump);
    public bool GetJumpDown() => GetBindDown(jump);
    public bool GetCrouch() => GetBind(crouch);
    public bool GetCrouchDown() => GetBindDown(crouch);
    public bool GetTogglePipeVisionDown() => GetBindDown(togglePipeVision);
    public bool GetPlacePortableWorkshopDown() => GetBindDown(placePortableWorkshop);
    public bool GetEscapeDown() => GetBindDown(escape);

    /// <summary>
    /// Keys are the field names; a missing key keeps the current bind. escape and scroll have no
    /// key here, so they keep their defaults.
    /// </summary>
    public void LoadBindings(Dictionary<string, PiperInputBind> overrides)
    {
        moveForwardButton = overrides.GetValueOrDefault("moveForwardButton", moveForwardButton);
        moveBackwardButton = overrides.GetValueOrDefault("moveBackwardButton", moveBackwardButton);
        moveLeftButton = overrides.GetValueOrDefault("moveLeftButton", moveLeftButton);
        moveRightButton = overrides.GetValueOrDefault("moveRightButton", moveRightButton);
        jump = overrides.GetValueOrDefault("jump", jump);
        crouch = overrides.GetValueOrDefault("crouch", crouch);

        primary = overrides.GetValueOrDefault("primary", primary);
        secondary = overrides.GetValueOrDefault("secondary", secondary);
        modifier = overrides.GetValueOrDefault("modifier", modifier);

        togglePipeVision = overrides.GetValueOrDefault("togglePipeVision", togglePipeVision);
        placePortableWorkshop = overrides.GetValueOrDefault("placePortableWorkshop", placePortableWorkshop);
    }

    /// <summary>
    /// Cached once so the capture loop does not build a fresh array of enum values on every call.
    /// </summary>
    private static readonly KeyCode[] allKeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));

    /// <summary>
    /// Returns the first pressed code in KeyCode order, so if two keys go down on the same frame
    /// the lower value wins. It uses Input.GetKeyDown directly, so it only sees presses on the
    /// frame it is called.
    /// </summary>
    public bool TryCaptureBind(out PiperInputBind bind)
    {
        foreach (KeyCode key in allKeyCodes)
        {
            // Skip None and joystick button codes
            if (key == KeyCode.None || key >= KeyCode.JoystickButton0) continue;
            
            // Every code from JoystickButton0 upwards was skipped just above, so only keyboard and
            // mouse codes reach this check.
            if (Input.GetKeyDown(key))
            {
                // KeyCode.Mouse0 through KeyCode.Mouse6 are 323-329.
                if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
                {
                    // The index is the offset from Mouse0, e.g. Mouse1 gives 1 and Mouse6 gives 6,
                    // matching the indices that Input.GetMouseButton takes.
                    bind = new PiperInputBind
                    {
                        type = PiperInputType.MouseButton,
                        mouseButtonIndex = key - KeyCode.Mouse0
                    };
                }
                else
                {
                    bind = new PiperInputBind
                    {
                        type = PiperInputType.KeyboardButton,
                        keyboardButtonCode = key
                    };
                }
                return true;
            }
        }
        // With nothing pressed, bind is the default value and must not be stored as a real bind.
        bind = default;
        return false;
    }

    public PiperInputBind primary = new()
    {
        type = PiperInputType.MouseButton,
        mouseButtonIndex = 0
    };

    public PiperInputBind secondary = new()
    {
        type = PiperInputType.MouseButton,
        mouseButtonIndex = 1
    };

    public PiperInputBind modifier = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.LeftShift
    };

    public PiperInputBind jump = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.Space
    };

    public PiperInputBind crouch = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.LeftControl
    };

    public PiperInputBind togglePipeVision = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.M
    };

    public PiperInputBind placePortableWorkshop = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.T
    };

    public PiperInputBind escape = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.Escape
    };

    /// <summary>
    /// A scroll bind has no button, so GetBind and GetBindDown reject it; scroll is read through
    /// GetScroll.
    /// </summary>
    public PiperInputBind scroll = new()
    {
        type = PiperInputType.MouseScroll,
    };

    public PiperInputBind moveForwardButton = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.W,
    };

    public PiperInputBind moveBackwardButton = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.S,
    };

    public PiperInputBind moveLeftButton = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.A,
    };

    public PiperInputBind moveRightButton = new()
    {
        type = PiperInputType.KeyboardButton,
        keyboardButtonCode = KeyCode.D,
    };


    /// <summary>
    /// Inside a fixed step the delta comes from InputFixed, which gathers it across the frames
    /// since the last tick.
    /// </summary>
    public float GetScroll() => !Time.inFixedTimeStep ? Input.mouseScrollDelta.y : InputFixed.mouseScrollDelta.y;

    /// <summary>
    /// Opposite keys cancel out. Diagonals are clamped: forward plus right gives (1, 1) with length
    /// 1.414, scaled to about (0.707, 0.707) so diagonal speed is not higher.
    /// </summary>
    public Vector2 GetMoveAxis()
    {
        Vector2 axis = new();
        if (GetBind(moveLeftButton)) axis.x -= 1;
        if (GetBind(moveRightButton)) axis.x += 1;
        if (GetBind(moveForwardButton)) axis.y += 1;
        if (GetBind(moveBackwardButton)) axis.y -= 1;
        return Vector2.ClampMagnitude(axis, 1.0f);
    }

    public Vector2 GetLookDelta()
    {
        // Mouse movement is read per frame only; calling this from fixed-step logic fails the
        // assertion.
        SUtil.ReleaseAssert(!Time.inFixedTimeStep);
        return new Vector2(Input.GetAxisRaw("Mouse X"), -Input.GetAxisRaw("Mouse Y"));
    }

    private bool GetBindDown(PiperInputBind bind)
    {
        // Input's down flags last for a single frame, and a fixed step may not run on that frame,
        // so the press edge is read from InputFixed instead.
        if (Time.inFixedTimeStep)
        {
            return bind.type switch
            {
                PiperInputType.MouseButton => InputFixed.GetMouseButtonDown(bind.mouseButtonIndex),
                PiperInputType.KeyboardButton => InputFixed.GetKeyDown(bind.keyboardButtonCode),
                _ => UnsupportedBind()
            };
        }

        return bind.type switch
        {
            PiperInputType.MouseButton => Input.GetMouseButtonDown(bind.mouseButtonIndex),
            PiperInputType.KeyboardButton => Input.GetKeyDown(bind.keyboardButtonCode),
            _ => UnsupportedBind()
        };
    }

    // Note this is the same in both fixed and unfixed timestep, as it will work even if the keydown/keyup events are on the opposite side of the tick boundary.
    private bool GetBind(PiperInputBind bind) => bind.type switch
    {
        PiperInputType.MouseButton => Input.GetMouseButton(bind.mouseButtonIndex),
        PiperInputType.KeyboardButton => Input.GetKey(bind.keyboardButtonCode),
        _ => UnsupportedBind()
    };

    /// <summary>
    /// Reached for bind types other than mouse or keyboard, such as scroll. The false return only
    /// gives the switch arms a common bool type if the assertion returns.
    /// </summary>
    private static bool UnsupportedBind()
    {
        SUtil.ReleaseAssert(false, "");
        return false;
    }
}
