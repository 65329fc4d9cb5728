// The session payload interfaces (031 SessionServices) import CYDAVIK.ApiServices.V1.Defaults;
// none of them calls a type from it, so the namespace is declared and holds nothing.
namespace CYDAVIK.ApiServices.V1.Defaults
{
}
