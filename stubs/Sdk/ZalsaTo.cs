// Stand-in for the ZalsaTo library namespace: five game files import it but use none of its types, so it holds one empty type.
namespace ZalsaTo
{
	public static class NamespaceMarker { }
}
