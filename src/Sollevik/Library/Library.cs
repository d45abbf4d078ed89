// DebugTool_AhyaAuthButton imports Sollevik.Library; no type of it is used, so the namespace stands
// here empty.
namespace Sollevik.Library
{
}
