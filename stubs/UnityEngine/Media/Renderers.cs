// Stand-in for UnityEngine.Renderer and its kinds (SpriteRenderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer,
// ParticleSystemRenderer), MeshFilter, RenderSettings and Gizmos: nothing is drawn; state is kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _shared;
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }

        private Material[] Shared
        {
            get
            {
                if (_shared == null)
                {
                    _shared = new[] { new Material { name = "Default-Material" } };
                }
                return _shared;
            }
        }

        public Material sharedMaterial
        {
            get { return Shared.Length > 0 ? Shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Shared.Clone(); }
            set
            {
                _shared = (Material[])value.Clone();
                _instanced = false;
            }
        }

        // The first read makes this renderer's own copies of its materials, as the engine does.
        public Material material
        {
            get { return materials.Length > 0 ? Shared[0] : null; }
            set
            {
                _shared = new[] { value };
                _instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    Material[] shared = Shared;
                    for (int i = 0; i < shared.Length; i++)
                    {
                        if (shared[i] != null)
                        {
                            shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                        }
                    }
                    _instanced = true;
                }
                return (Material[])Shared.Clone();
            }
            set
            {
                _shared = (Material[])value.Clone();
                _instanced = true;
            }
        }

        // World-space box: the local size scaled by the transform, around its position.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.TransformPoint(local.center);
                // Rotation never widens the box in this stub, whereas Unity's renderer bounds
                // enclose the rotated shape.
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(center, size);
            }
        }

        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Vector2? _size;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public Vector2 size
        {
            get { return _size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); }
            set { _size = value; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (_size.HasValue)
                {
                    return new Bounds(Vector3.zero, _size.Value);
                }
                return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }

    public sealed class TrailRenderer : Renderer
    {
        private readonly List<Vector3> _positions = new List<Vector3>();

        public bool emitting { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }

        public void AddPosition(Vector3 position) { _positions.Add(position); }

        // The baked mesh's bounds enclose the trail's points.
        public void BakeMesh(Mesh mesh, bool useTransform = false)
        {
            // Only the bounds are baked in this stub: no vertices are made, and the widths and
            // useTransform are ignored, whereas Unity builds the trail's geometry into the mesh.
            if (_positions.Count == 0)
            {
                mesh.bounds = new Bounds();
                return;
            }
            var bounds = new Bounds(_positions[0], Vector3.zero);
            foreach (Vector3 p in _positions)
            {
                bounds.Encapsulate(p);
            }
            mesh.bounds = bounds;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private bool _instanced;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _instanced = false;
            }
        }

        // The first read makes this filter's own copy, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (!_instanced)
                {
                    _sharedMesh = _sharedMesh == null ? new Mesh() : new Mesh { name = _sharedMesh.name + " Instance", bounds = _sharedMesh.bounds };
                    _instanced = true;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _instanced = true;
            }
        }
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Texture customReflection { get; set; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing in this stub, whereas Unity draws the wire cube in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
