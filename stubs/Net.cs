// Stand-in for Microsoft.Xna.Framework.Net (XNA 3.1), which MonoGame does not have: only `using`
// lines name it, so the namespace exists and holds nothing.
namespace Microsoft.Xna.Framework.Net
{
    static class NamespaceMarker { }
}
