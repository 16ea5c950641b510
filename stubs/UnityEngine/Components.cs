// Stand-in for the Unity engine, a host that is not rebuilt: the components that src/ uses hold
// the state that a renderer, a physics engine, an animator or a sound card would use, and
// nothing more.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ExecuteInEditMode : Attribute
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Returns a shader with that name even when no shader has it, where Unity gives null.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        /// <summary>
        /// The shader is ignored and not kept, unlike Unity, where the material renders with it.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Color color { get; set; } = new Color(1, 1, 1);

        public void SetTextureOffset(string name, Vector2 value)
        {
            _offsets[name] = value;
        }

        public override string ToString()
        {
            return color + string.Concat(_offsets.Select(o => " " + o.Key + "=" + o.Value));
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        /// <summary>Each renderer has a material of its own.</summary>
        public Material material
        {
            get { return _material ?? (_material = new Material(null)); }
            set { _material = value; }
        }

        public override string ToString()
        {
            return State(enabled ? "on" : "off", material);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];
        private Color _start;
        private Color _end;
        private float _width;

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }

        public void SetColors(Color start, Color end)
        {
            _start = start;
            _end = end;
        }

        public void SetWidth(float start, float end)
        {
            // Only the start width is kept and the end width is ignored, while Unity's SetWidth
            // sets both ends.
            _width = start;
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public override string ToString()
        {
            return State(_positions[0], _positions[1], _start, _end, _width);
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; }

        public override string ToString()
        {
            return State("\"" + text + "\"", fontSize, color);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }

        public override string ToString()
        {
            return State(state);
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public override string ToString()
        {
            return State(isPlaying ? "playing" : "paused");
        }
    }

    public class Canvas : Behaviour
    {
        public override string ToString()
        {
            return State(enabled ? "on" : "off");
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }

        /// <summary>Normals are a renderer's business; none is kept.</summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        public override string ToString()
        {
            return State(mesh.vertices.Length + " vertices", mesh.vertices[0]);
        }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 size { get; set; }
        public Vector3 center { get; set; }

        public override string ToString()
        {
            return State(size, center);
        }
    }

    /// <summary>A square grid of heights, heightmapResolution samples a side.</summary>
    public class TerrainData : Object
    {
        private float[,] _heights = new float[1, 1];

        public int heightmapResolution
        {
            get { return _heights.GetLength(0); }
            // Any value is taken as given, and the new grid starts at height 0. Unity instead
            // clamps the resolution to a power of two plus one between 33 and 4097.
            set { _heights = new float[value, value]; }
        }

        public int heightmapWidth { get { return heightmapResolution; } }
        public int heightmapHeight { get { return heightmapResolution; } }
        public Vector3 size { get; set; }

        /// <summary>Indexed [y, x].</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = _heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    _heights[yBase + y, xBase + x] = heights[y, x];
        }

        public override string ToString()
        {
            return heightmapResolution + "x" + heightmapResolution + " " + size;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }

        public override string ToString()
        {
            return State(terrainData);
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off is defined here. Unity's enum also has On, TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }

        public override string ToString()
        {
            return State("\"" + text + "\"");
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>LogoEvents, HUDScript and PlayersScript name this namespace; none of it is used.</summary>
    public class EventSystem : Behaviour
    {
    }
}
