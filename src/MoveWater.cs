/*
 * Animates a water mesh each frame. Every vertex height is recomputed from the original vertex
 * positions as a sine wave plus Perlin noise. The first vertex's new position scrolls three
 * material textures. The mesh is then pushed back to its collider.
 */
using UnityEngine;

public class MoveWater : MonoBehaviour
{
    public GameObject Go;

    private Vector3[] baseHeight;
    private float scale = 0.5f;
    private float speed = 1.0f;
    private float noiseStrength = 1.0f;
    private float noiseWalk = 1.0f;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        MeshCollider mc = GetComponent<MeshCollider>();

        // The originals are captured once, so the displacement never builds up frame after frame.
        if (baseHeight == null)
            baseHeight = mesh.vertices;

        Vector3[] vertices = new Vector3[baseHeight.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertex = baseHeight[i];
            // Each vertex's phase comes from the sum of its coordinates; the amplitude is 0.5.
            vertex.y += Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y + baseHeight[i].z) * scale;
            // PerlinNoise returns values around 0..1, so this term mostly lifts the surface.
            vertex.y += Mathf.PerlinNoise(baseHeight[i].x + noiseWalk, baseHeight[i].y + Mathf.Sin(Time.time * 0.1f)) * noiseStrength;
            vertices[i] = vertex;
        }
        GetComponent<Renderer>().material.SetTextureOffset("_Normals", new Vector2(-vertices[0].x * 0.05f, -vertices[0].y * 0.05f));
        GetComponent<Renderer>().material.SetTextureOffset("_WaveMap", new Vector2(-vertices[0].x * 0.05f, -vertices[0].y * 0.05f));
        GetComponent<Renderer>().material.SetTextureOffset("_ReflectTex", new Vector2(-vertices[0].x * 0.05f, -vertices[0].y * 0.05f));
        mesh.vertices = vertices;
        mesh.RecalculateNormals();
        // Nulling sharedMesh before reassigning it makes the collider rebuild from the changed
        // vertices.
        mc.sharedMesh = null;
        mc.sharedMesh = mesh;
    }
}
