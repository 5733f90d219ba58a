// Stand-in for Unity's components and assets that only hold data (Canvas, Sprite, SpriteRenderer,
// Mesh, MeshFilter, Renderer, MeshRenderer, Material), the colliders and camera that the input
// handler's raycast uses, and the attributes that the scripts carry.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Component { }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        bool ownMaterials;

        /// <summary>The first read gives this renderer its own copies, as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials) sharedMaterials = sharedMaterials.Select(m => new Material { name = m.name + " (Instance)", color = m.color }).ToArray();
                ownMaterials = true;
                return sharedMaterials;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>A box at its transform's position, turned by nothing.</summary>
    public abstract class Collider : Component
    {
        internal abstract Bounds box { get; }

        internal bool Hit(Ray ray, out float distance)
        {
            Vector3 min = transform.position + box.center - box.size * 0.5f, max = min + box.size;
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (ray.direction[i] == 0)
                {
                    if (ray.origin[i] < min[i] || ray.origin[i] > max[i]) far = -1;
                    continue;
                }
                float a = (min[i] - ray.origin[i]) / ray.direction[i], b = (max[i] - ray.origin[i]) / ray.direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size;
        internal override Bounds box => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds box => sharedMesh.bounds;
    }

    /// <summary>Looks straight down: screen point (x, y) lies over world (x, z).</summary>
    public class Camera : Component
    {
        public static Camera main => Engine.Components<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, transform.position.y, position.y), new Vector3(0, -1, 0));
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    public sealed class HideInInspector : Attribute { }

    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : Attribute { }
}
