// Stands in for the engine: meshes and the components that hold them (values only).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal static Mesh Primitive(PrimitiveType type) => new Mesh { name = type.ToString() };
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component { }
    public sealed class MeshRenderer : Renderer { }
}
