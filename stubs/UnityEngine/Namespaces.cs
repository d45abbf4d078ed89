// Stands in for the Unity engine: namespaces the game's code imports but takes nothing from. A namespace is only
// known across assemblies through a type in it, so each holds one internal marker and nothing else.
namespace UnityEngine.iOS
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Assertions
{
	internal static class NamespaceMarker
	{
	}
}

namespace AOT
{
	internal static class NamespaceMarker
	{
	}
}
