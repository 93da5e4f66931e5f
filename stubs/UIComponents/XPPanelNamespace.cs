// Replaces the namespace XPPanel of the third-party XP panel library, which src imports
// (`using XPPanel;`) but takes no type from. A namespace exists in an assembly only through a
// type in it, hence this empty one. It is internal, so no caller can bind to it.
namespace XPPanel
{
    internal static class NamespaceMarker
    {
    }
}
