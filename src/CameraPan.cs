using UnityEngine;

// A cutscene asset, from Resources/Cutscenes: the camera moves from one point to another.
public class CameraPan : ScriptableObject
{
    public Vector3 from, to;
    public float seconds;
}
