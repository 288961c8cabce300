// Stand-in for DOTween's root namespace DG: src only has `using DG;`, and a namespace reaches another assembly only through a type in it.
namespace DG
{
    internal static class NamespaceMarker { }
}
