// Stand-in for the engine's UI namespace. SavedGamesScript imports UnityEngine.UI but uses none of its
// types; a namespace exists in an assembly only when a type is declared in it, hence this marker.
namespace UnityEngine.UI
{
    internal class NamespaceMarker
    {
    }
}
