// KwServerRequest imports Sollevik.Api; no type of it is used, so the namespace stands here empty.
namespace Sollevik.Api
{
}
