using UnityEngine;

/// <summary>
/// A flat sprite: a quad of Size centred on the object, tinted Color, drawn by its renderer's
/// material (which callers swap to change the picture).
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ST_SpriteMesh : MonoBehaviour {
    public Vector2 Size = new Vector2(64.0f, 64.0f);
    public Color Color = Color.white;

    private void Awake() {
        float aX = Size.x * 0.5f;
        float aY = Size.y * 0.5f;
        Mesh aMesh = new Mesh();
        aMesh.vertices = new Vector3[] {
            new Vector3(-aX, -aY, 0.0f),
            new Vector3(-aX, aY, 0.0f),
            new Vector3(aX, aY, 0.0f),
            new Vector3(aX, -aY, 0.0f),
        };
        aMesh.colors = new Color[] { Color, Color, Color, Color };
        aMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        GetComponent<MeshFilter>().mesh = aMesh;
    }
}
