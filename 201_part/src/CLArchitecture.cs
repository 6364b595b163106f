// CLArchitecture: the namespace that 201's TopNOutletReport imports (`using CLArchitecture;`). No part holds it, and
// the page uses nothing from it by name (its data goes through 164_DTOClass's GenClass), so it holds no members.
namespace CLArchitecture
{
}
