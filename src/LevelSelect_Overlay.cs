/*
 * Moves a highlight frame over a chosen box. SetHighlightArea normalizes the box's four corners
 * against the renderer bounds recorded in Awake, maps them into a fixed local rectangle and writes
 * each one into a pair of mesh vertices. ResetHighlightArea restores the vertex snapshot and the
 * first material, SetAlpha changes only transparency on every material slot, and Hide turns the
 * renderer off. Awake must run before any other call, since it fills the mesh, renderer, bounds
 * and snapshot that every method uses.
 */
using UnityEngine;

public class LevelSelect_Overlay : MonoBehaviour
{
    /// <summary>
    /// Indexed by the integer value of HighlightType, so its order must follow that enum; element 0
    /// is also the look ResetHighlightArea restores.
    /// </summary>
    public Material[] highlightMaterials;
    /// <summary>
    /// The material slot SetHighlightArea replaces for every type other than InnerOutline.
    /// </summary>
    public int highlightMaterialIndex;

    private Mesh mesh;
    private Renderer rend;
    private Bounds myBounds;
    /// <summary>
    /// Snapshot taken in Awake; mesh.vertices hands back a copy, so later edits to the mesh leave
    /// it untouched.
    /// </summary>
    private Vector3[] originalVertices;

    /// <summary>
    /// Set in Awake, so with several instances it refers to whichever woke last.
    /// </summary>
    public static LevelSelect_Overlay singleton;
    /// <summary>
    /// Each corner drives two vertices, so the paired vertices always share one spot; indices 0 to
    /// 3 are never moved by the corner code.
    /// </summary>
    private int[] topLeftVectorIndices = new int[] {5, 9};
    private int[] topRightVectorIndices = new int[] {4, 8};
    private int[] bottomLeftVectorIndices = new int[] {7, 10};
    private int[] bottomRightVectorIndices = new int[] {6, 11};

    /// <summary>
    /// Local rectangle that the normalized corners are mapped onto: a factor of 0 becomes the first
    /// component and 1 the second.
    /// </summary>
    private Vector2 xPosRange = new Vector2(-0.75f, 0.75f);
    private Vector2 yPosRange = new Vector2(-0.5f, 0.5f);

    public static float defaultAlpha = 0.721f;

    void Awake()
    {
        singleton = this;

        // MeshFilter.mesh gives this object its own mesh instance, so vertex edits here do not
        // reach the shared asset.
        mesh = GetComponent<MeshFilter>().mesh;
        originalVertices = mesh.vertices;
        rend = renderer;

        // World-space box of the overlay at wake time; every corner passed to SetHighlightArea is
        // normalized against it, so the bounds argument must be in the same space.
        myBounds = rend.bounds;
    }

    public void SetHighlightArea(HighlightType type, Bounds bounds, bool isLeaderboardStage)
    {
        rend.enabled = true;

        Material highlightMaterial = highlightMaterials[(int) type];
        // The outline case only swaps both material slots and leaves the vertices where the
        // previous call put them.
        if (type == HighlightType.InnerOutline)
        {
            rend.materials = new Material[] {highlightMaterial, highlightMaterial};
        }
        else
        {
            Material[] newMaterials = rend.materials;
            newMaterials[highlightMaterialIndex] = highlightMaterial;
            rend.materials = newMaterials;

            Vector3[] vertices = mesh.vertices;

            Vector3 topLeft_Local = Vector3.zero;
            Vector3 topRight_Local = Vector3.zero;
            Vector3 bottomLeft_Local = Vector3.zero;
            Vector3 bottomRight_Local = Vector3.zero;

            // If the scene is neither the main menu nor a game level, the normalized positions all
            // stay zero and every corner lands at (-0.75, -0.5, 0).
            if (Utilities.IsMainMenu)
            {
                topLeft_Local = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
                topRight_Local = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
                bottomLeft_Local = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
                bottomRight_Local = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
            }
            else if (Utilities.IsGameLevel)
            {
                // In a level the frame's horizontal axis comes from z: left corners use
                // bounds.max.z and right corners bounds.min.z, with x fixed at bounds.min.x.
                topLeft_Local = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
                topRight_Local = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
                bottomLeft_Local = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
                bottomRight_Local = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
            }

            // Top Left
            Vector2 convertedTopLeftPosition = Vector2.zero;
            if (Utilities.IsMainMenu)
            {
                convertedTopLeftPosition = new Vector2((topLeft_Local.x - myBounds.min.x) / myBounds.size.x,
                                                       (topLeft_Local.y - myBounds.min.y) / myBounds.size.y);
            }
            else if (Utilities.IsGameLevel)
            {
                // z is measured back from myBounds.max.z, so max.z gives 0 and min.z gives 1; with
                // myBounds z from 0 to 10, a corner at z 7.5 gives 0.25, which Lerp turns into
                // -0.375.
                convertedTopLeftPosition = new Vector2(-(topLeft_Local.z - myBounds.max.z) / myBounds.size.z,
                                                       (topLeft_Local.y - myBounds.min.y) / myBounds.size.y);
            }

            // Mathf.Lerp clamps its factor to 0..1, so corners outside myBounds stick to the range
            // edges. Menu example: myBounds x from -2 to 2 and corner x 0 give 0.5, mapped to 0; y
            // from -1 to 1 with corner y 0.5 give 0.75, mapped to 0.25.
            Vector3 newRemappedVector = new Vector3(
                Mathf.Lerp(xPosRange.x, xPosRange.y, convertedTopLeftPosition.x),
                Mathf.Lerp(yPosRange.x, yPosRange.y, convertedTopLeftPosition.y),
                0);
            foreach (int index in topLeftVectorIndices)
            {
                vertices[index] = newRemappedVector;
            }

            // Top Right
            Vector2 convertedTopRightPosition = Vector2.zero;
            if (Utilities.IsMainMenu)
            {
                convertedTopRightPosition = new Vector2((topRight_Local.x - myBounds.min.x) / myBounds.size.x,
                                                        (topRight_Local.y - myBounds.min.y) / myBounds.size.y);
            }
            else if (Utilities.IsGameLevel)
            {
                convertedTopRightPosition = new Vector2(-(topRight_Local.z - myBounds.max.z) / myBounds.size.z,
                                                        (topRight_Local.y - myBounds.min.y) / myBounds.size.y);
            }

            newRemappedVector = new Vector3(
                Mathf.Lerp(xPosRange.x, xPosRange.y, convertedTopRightPosition.x),
                Mathf.Lerp(yPosRange.x, yPosRange.y, convertedTopRightPosition.y),
                0);
            foreach (int index in topRightVectorIndices)
            {
                vertices[index] = newRemappedVector;
            }

            // Bottom Left
            Vector2 convertedBottomLeftPosition = Vector2.zero;
            if (Utilities.IsMainMenu)
            {
                convertedBottomLeftPosition = new Vector2((bottomLeft_Local.x - myBounds.min.x) / myBounds.size.x,
                                                          (bottomLeft_Local.y - myBounds.min.y) / myBounds.size.y);
            }
            else if (Utilities.IsGameLevel)
            {
                convertedBottomLeftPosition = new Vector2(-(bottomLeft_Local.z - myBounds.max.z) / myBounds.size.z,
                                                          (bottomLeft_Local.y - myBounds.min.y) / myBounds.size.y);
            }

            newRemappedVector = new Vector3(
                Mathf.Lerp(xPosRange.x, xPosRange.y, convertedBottomLeftPosition.x),
                Mathf.Lerp(yPosRange.x, yPosRange.y, convertedBottomLeftPosition.y),
                0);
            foreach (int index in bottomLeftVectorIndices)
            {
                vertices[index] = newRemappedVector;
            }

            // Bottom Right
            Vector2 convertedBottomRightPosition = Vector2.zero;
            if (Utilities.IsMainMenu)
            {
                convertedBottomRightPosition = new Vector2((bottomRight_Local.x - myBounds.min.x) / myBounds.size.x,
                                                           (bottomRight_Local.y - myBounds.min.y) / myBounds.size.y);
            }
            else if (Utilities.IsGameLevel)
            {
                convertedBottomRightPosition = new Vector2(-(bottomRight_Local.z - myBounds.max.z) / myBounds.size.z,
                                                           (bottomRight_Local.y - myBounds.min.y) / myBounds.size.y);
            }

            newRemappedVector = new Vector3(
                Mathf.Lerp(xPosRange.x, xPosRange.y, convertedBottomRightPosition.x),
                Mathf.Lerp(yPosRange.x, yPosRange.y, convertedBottomRightPosition.y),
                0);
            foreach (int index in bottomRightVectorIndices)
            {
                vertices[index] = newRemappedVector;
            }

            // On this platform every vertex from index 4 on, which covers all corner vertices,
            // gets a fixed x shift after remapping: +0.03 on a leaderboard stage in a level,
            // -0.075 on other level stages and -0.12 outside levels.
            if (Platforms.platform == Platform.GamersGate) // HACK
            {
                for (int i = 4; i < vertices.Length; i++)
                {
                    if (Utilities.IsGameLevel)
                    {
                        if (isLeaderboardStage)
                        {
                            vertices[i].x += 0.03f;
                        }
                        else
                        {
                            vertices[i].x -= 0.075f;
                        }
                    }
                    else
                    {
                        vertices[i].x -= 0.12f;
                    }
                }
            }

            // The edited array is a copy and only takes effect once assigned back to the mesh.
            mesh.vertices = vertices;
        }
    }

    /// <summary>
    /// Restores the vertex snapshot, puts the first highlight material in both slots and makes the
    /// overlay visible again.
    /// </summary>
    public void ResetHighlightArea()
    {
        rend.enabled = true;

        mesh.vertices = originalVertices;

        Material highlightMaterial = highlightMaterials[0];
        rend.materials = new Material[] {highlightMaterial, highlightMaterial};
    }

    /// <summary>
    /// Color is a struct, so the changed copy must be written back to the material; red, green and
    /// blue stay as they were, and every slot gets the same alpha.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < rend.materials.Length; i++)
        {
            Material m = rend.materials[i];
            Color c = m.color;
            c.a = alpha;
            m.color = c;
        }
    }

    /// <summary>
    /// Only disables rendering; vertices and materials are kept, and SetHighlightArea or
    /// ResetHighlightArea turn the renderer back on.
    /// </summary>
    public void Hide()
    {
        rend.enabled = false;
    }
}
