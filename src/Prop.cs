using UnityEngine;

// A prop placed in the scene; the scene bake moves it into the world data.
public class Prop : MonoBehaviour
{
    public PropKind kind;
    public Vector3 end;
    public int accessLevel;
}
