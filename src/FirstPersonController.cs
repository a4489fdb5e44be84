using System;
using UnityEngine;

// The player's body and camera: walks and looks through PiperInput on each rendered frame.
public class FirstPersonController : MonoBehaviour
{
    public float moveSpeed, mouseSensitivity, fieldOfView;
    public bool crouchToggleMode, crouching;

    // Where the player looks; the engine's physics is not stood in, so the ray hits nothing.
    public Vector3 lookDirection;

    private float yaw, pitch;

    public void Setup() => ApplySettings(PiperMain.p.settings);

    public void ApplySettings(Settings settings)
    {
        moveSpeed = settings.moveSpeed;
        mouseSensitivity = settings.mouseSensitivity;
        fieldOfView = settings.fieldOfView;
        crouchToggleMode = settings.crouchToggleMode;
    }

    public void setPosition(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        // Yaw and pitch are taken back from the direction the rotation looks in.
        var forward = rotation * Vector3.forward;
        yaw = MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
        pitch = -MathF.Asin(Math.Clamp(forward.y, -1f, 1f)) * Mathf.Rad2Deg;
    }

    public void updateRaycast() => lookDirection = transform.rotation * Vector3.forward;

    private void Update()
    {
        if (PiperMain.p.game == null || PiperMain.p.game.mainMenuMode) return;
        var input = PiperMain.p.input;

        var look = input.GetLookDelta();
        yaw += look.x * mouseSensitivity;
        pitch = Mathf.Clamp(pitch + look.y * mouseSensitivity, -89f, 89f);
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);

        var move = input.GetMoveAxis();
        transform.position += Quaternion.Euler(0, yaw, 0) * new Vector3(move.x, 0, move.y) * (moveSpeed * Time.deltaTime);

        if (!crouchToggleMode) crouching = input.GetCrouch();
        else if (input.GetCrouchDown()) crouching = !crouching;
    }
}
