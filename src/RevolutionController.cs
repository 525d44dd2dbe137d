/*
 * Public target, axis, distance and speed fields with no logic.
 */
using UnityEngine;

public class RevolutionController : MonoBehaviour {
    public Transform Target;
    public Vector3 Axis;
    public float Distance;
    public float Speed;
}
