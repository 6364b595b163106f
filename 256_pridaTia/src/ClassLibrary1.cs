// The namespaces ClassLibrary1 and MyRegionControl, which 256's UOMDetails imports and no part holds. It calls nothing
// in them: the classes it uses (GenClass, Export) stand elsewhere. Declaring them lets the imports bind.
namespace ClassLibrary1
{
}

namespace MyRegionControl
{
}
