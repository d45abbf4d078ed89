// Stands in for the Prime31 plug-ins: ContactsHudController imports Prime31 and Prime31.Social but uses no type
// from them, so only the namespaces are declared.
namespace Prime31
{
}

namespace Prime31.Social
{
}
