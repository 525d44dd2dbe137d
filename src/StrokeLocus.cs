/*
 * Draws a chain of world points as a tube mesh, where each pair of neighbouring points becomes a
 * segment of two vertex rings joined by quads. CreateMesh rebuilds the triangle layout only when
 * the vertex count changes. SetPoints rewrites positions and colors on each call, using the color
 * set by SetColor beforehand. Fewer than two points hide the renderer.
 */
using UnityEngine;

/*
 * 軌跡のスクリプト
 */
public class StrokeLocus : MonoBehaviour
{
    /// <summary>
    /// Vertices per ring; GetDivide raises anything below 2 to 2.
    /// </summary>
    public int									CircleDivide	= 16;	//円のディバイド数
    public float								CircleRadius	= 0.25f;//円の半径
    
    private Transform							mTransform		= null;	//オブジェクトのトランスフォーム
    private MeshFilter							mFilter			= null;	//メッシュフィルタ	
    private MeshRenderer						mRenderer		= null;	//メッシュレンダラ
    private Mesh								mMesh			= null;	//メッシュ
    /// <summary>
    /// (points - 1) * 2 * divide; 0 means nothing is drawn.
    /// </summary>
    private int									mVertexCount	= 0;	//頂点数
    private Color								mColor			= Color.black;//描画の色

    /*
     * マテリアルのセット
     */
    public void SetMaterial(Material iMaterial)
    {
        // Needs Awake to have run, since the renderer is added there.
        mRenderer.sharedMaterial = iMaterial;
    }

    /*
     * カラーのセット
     */
    public void SetColor(Color iColor)
    {
        // Only applies from the next SetPoints; vertex colors already written keep their old
        // value.
        mColor = iColor;
    }

    /*
     * ポイントの登録
     * 座標の指定がないと描画されません（0,0で強制描画されます）
     */
    public void SetPoints(Vector3[] iPoints)
    {
        int aPointCount = iPoints.Length;
        // CreateMesh runs first, so the arrays read below have the right length; with 0 or 1
        // points the count is 0 and the renderer is hidden.
        CreateMesh(aPointCount);
        if (mVertexCount > 0)
        {
            int aVertexPos = 0;
            Vector3[] aVertices = mMesh.vertices;
            Color[] aColors = mMesh.colors;

            int aDivide = GetDivide();
            float aDivideF = aDivide;
            Vector3 aZero = mTransform.position;
            Vector3 aPrevious = Vector3.zero;
            for (int i = 0; i < aPointCount; ++i)
            {
                Vector3 aPoint = iPoints[i];

                // Segment k keeps its start ring at 2 * k * divide with its end ring right after
                // it. Here, at point i, the previous segment's end ring is written using its
                // direction, still held in aPrevious, before aPrevious is replaced below.
                if (i > 0)
                {
                    // The ring radius vector points from the tube object's position toward the
                    // point, set at right angles to the segment direction (any such direction when
                    // the two line up). It is spun about the segment direction to lay the ring out.
                    Vector3 aVertex = aPoint - aZero;
                    Vector3.OrthoNormalize(ref aPrevious, ref aVertex);
                    aVertex *= CircleRadius;
                    for (int j = 0; j < aDivide; ++j)
                    {
                        // With divide 8 the ring vertices step 45 degrees, from 0 to 315.
                        float aDegree = 360.0f * (j / aDivideF);
                        aVertices[aVertexPos] = aPoint + Quaternion.AngleAxis(aDegree, aPrevious) * aVertex;
                        aColors[aVertexPos] = mColor;
                        aVertexPos++;
                    }
                }

                // Start ring of the segment from point i to point i + 1.
                if (i < aPointCount - 1)
                {
                    aPrevious = (iPoints[i + 1] - aPoint).normalized;

                    aPoint = iPoints[i];
                    Vector3 aVertex = aPoint - aZero;
                    Vector3.OrthoNormalize(ref aPrevious, ref aVertex);
                    aVertex *= CircleRadius;
                    for (int j = 0; j < aDivide; ++j)
                    {
                        float aDegree = 360.0f * (j / aDivideF);
                        aVertices[aVertexPos] = aPoint + Quaternion.AngleAxis(aDegree, aPrevious) * aVertex;
                        aColors[aVertexPos] = mColor;
                        aVertexPos++;
                    }
                }
            }
            mMesh.vertices = aVertices;
            mMesh.colors = aColors;
            mRenderer.enabled = true;
        }
        else
        {
            mRenderer.enabled = false;
        }
    }

    private int GetDivide()
    {
        return Mathf.Max(CircleDivide, 2);
    }

    /*
     * たくさんのメッシュを構築しまくる
     */
    private void CreateMesh(int iPointCount)
    {
        int aDivide = GetDivide();
        // Example: 3 points with divide 8 give 2 segments, 32 vertices and 96 triangle indices.
        int aQuadCount = Mathf.Max(iPointCount - 1, 0);
        int aVertexCount = aQuadCount * 2 * aDivide;	//2つの円が一列につながるため、aDivideの2倍がワンセットになる
        // An unchanged count means the triangle layout still fits, so only the positions get
        // rewritten.
        if (aVertexCount == mVertexCount)
        {
            return;
        }
        mVertexCount = aVertexCount;
        if (mVertexCount == 0)
        {
            return;
        }

        int aTriangleCount = aDivide * 6 * aQuadCount;	  //三角ポリゴンは、正方形と同義
        int[] aTriangles = new int[aTriangleCount];
        int aTrianglesCounter = 0;
        for (int i = 0; i < aQuadCount; ++i)
        {
            for (int j = 0; j < aDivide; ++j)
            {
                int v0 = aDivide * 2 * i + j;
                int v1 = v0 + aDivide;
                // This is 1 for every ring vertex except the last, which gets 1 - divide to wrap
                // back to the ring's first vertex; with divide 8, j = 7 gives -7.
                int aDivideOffset = ((j + 1) % aDivide) - j;
                // Two triangles per quad, joining this ring step to the matching step on the other
                // ring of the segment.
                aTriangles[aTrianglesCounter++] = v0;
                aTriangles[aTrianglesCounter++] = v0 + aDivideOffset;
                aTriangles[aTrianglesCounter++] = v1;
                aTriangles[aTrianglesCounter++] = v1;
                aTriangles[aTrianglesCounter++] = v0 + aDivideOffset;
                aTriangles[aTrianglesCounter++] = v1 + aDivideOffset;
            }
        }

        // Clearing first means the new vertex arrays are not checked against the old triangle
        // indices.
        mMesh.Clear();
        mMesh.vertices = new Vector3[mVertexCount];
        mMesh.colors = new Color[mVertexCount];
        mMesh.triangles = aTriangles;
    }

    private void Awake()
    {
        mTransform = transform;
        mFilter = gameObject.AddComponent<MeshFilter>();
        mRenderer = gameObject.AddComponent<MeshRenderer>();

        mMesh = new Mesh();
        mVertexCount = 0;
        // The mesh is built in code, hidden and not saved, and MarkDynamic marks it as rewritten
        // often.
        mMesh.hideFlags = HideFlags.HideAndDontSave;
        mMesh.MarkDynamic();
        mFilter.mesh = mMesh;
    }
}
