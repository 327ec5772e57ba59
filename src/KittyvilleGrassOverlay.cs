/*
 * Builds a flat mesh that covers the frame between an outer and an inner rectangle, then maps it
 * into isoWorld's isometric view. In edit mode Generate takes both rectangles from the inspector
 * test bounds; at play time it reads them from the game map. Each run replaces the mesh built
 * before it. The component runs in edit mode, so ticking generate in the inspector makes Update
 * call Generate once and then clear the flag.
 */
using UnityEngine;
using IsoTools;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class KittyvilleGrassOverlay : MonoBehaviour
{
    public bool generate;

    public IsoWorld isoWorld;
    public Bounds testOuterBounds;
    public Bounds testInnerBounds;
    public Vector2 tileSize;

    private Mesh mesh;

    public void Generate()
    {
        if(mesh != null)
        {
            // Destroy cannot be used outside play mode, so in the editor the old mesh is freed
            // with DestroyImmediate instead.
            if(Application.isPlaying)
                Destroy(mesh);
            else
                DestroyImmediate(mesh);
        }

        Bounds outerBounds = testOuterBounds;
        Bounds innerBounds = testInnerBounds;

        if(Application.isPlaying)
        {
            outerBounds = GameWorld.GameState.map.GetTotalBounds();
            innerBounds = GameWorld.GameState.map.GetBounds();
        }

        int[] indecies = new int[24];
        Vector3[] verts = new Vector3[12];
        Color[] colors = new Color[12];

        // Widens the hole around the inner bounds; for inner min (0,0) and max (10,10) the hole
        // spans (-0.5,-0.5) to (10.4,10.5).
        Vector3 innerNegative = innerBounds.min - new Vector3(0.5f, 0.5f);
        Vector3 innerPositive = innerBounds.max + new Vector3(0.4f, 0.5f); // Kludge...

        // outer bounds
        verts[0] = new Vector3(outerBounds.min.x, outerBounds.min.y, 0f);
        verts[1] = new Vector3(outerBounds.min.x, outerBounds.max.y, 0f);
        verts[2] = new Vector3(innerNegative.x, outerBounds.max.y, 0f);
        verts[3] = new Vector3(innerPositive.x, outerBounds.max.y, 0f);
        verts[4] = new Vector3(outerBounds.max.x, outerBounds.max.y, 0f);
        verts[5] = new Vector3(outerBounds.max.x, outerBounds.min.y, 0f);
        verts[6] = new Vector3(innerPositive.x, outerBounds.min.y, 0f);
        verts[7] = new Vector3(innerNegative.x, outerBounds.min.y, 0f);

        // inner bounds
        verts[8] = new Vector3(innerNegative.x, innerNegative.y, 0f);
        verts[9] = new Vector3(innerNegative.x, innerPositive.y, 0f);
        verts[10] = new Vector3(innerPositive.x, innerPositive.y, 0f);
        verts[11] = new Vector3(innerPositive.x, innerNegative.y, 0f);

        // Applied to a vertex, this scales x and y by tileSize times the square root of 2 and z by
        // tileHeight. It then rotates by 90 minus tileAngle degrees about IsoUtils.vec3OneZ, and
        // last scales y by tileRatio.
        Matrix4x4 outerToIso = Matrix4x4.Scale(new Vector3(1f, isoWorld.tileRatio, 1f))
            * Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(90 - isoWorld.tileAngle, IsoUtils.vec3OneZ), new Vector3(isoWorld.tileSize * Mathf.Sqrt(2f), isoWorld.tileSize * Mathf.Sqrt(2f), isoWorld.tileHeight));

        for(int i = 0; i < verts.Length; i++)
        { 
            verts[i] = outerToIso * verts[i];
        }

        // outer square, first half
        indecies[0] = 0; indecies[1] = 1; indecies[2] = 7;
        indecies[3] = 7; indecies[4] = 1; indecies[5] = 2;
        // Triangle pairs form strips: a full-height left strip, a top strip above vertices 9 and
        // 10, and a full-height right strip; the bottom strip follows, so the inner rectangle 8 to
        // 11 stays uncovered.
        indecies[6] = 9; indecies[7] = 2; indecies[8] = 10;
        indecies[9] = 10; indecies[10] = 2; indecies[11] = 3;
        indecies[12] = 6; indecies[13] = 3; indecies[14] = 5;
        indecies[15] = 5; indecies[16] = 3; indecies[17] = 4;

        // outer square, second half
        indecies[18] = 7; indecies[19] = 8; indecies[20] = 6;
        indecies[21] = 6; indecies[22] = 8; indecies[23] = 11;

        // Every vertex gets the same black at alpha 0.4.
        Color grassColor = new Color(0, 0, 0, 0.4f);

        for(int i = 0; i < colors.Length; i++)
        {
            colors[i] = grassColor;
        }

        mesh = new Mesh();
        mesh.vertices = verts;
        mesh.triangles = indecies;
        mesh.colors = colors;
        // Passing true drops the CPU-side copy, so scripts can no longer read the vertex data
        // back.
        mesh.UploadMeshData(true);
        mesh.name = "Grass Overlay";

        MeshFilter mf = GetComponent<MeshFilter>();
        mf.mesh = mesh;
    }

    private void Update()
    {

        if(generate)
        {
            Generate();
            generate = false;
        }
    }
}
