// Acknowledgement: the namespace that 117's OutletType imports (`using Acknowledgement;`). No part holds it, and the
// page uses nothing from it by name (Brands, Export and GenClass, which it calls, are 164_DTOClass's global classes),
// so it holds no members.
namespace Acknowledgement
{
}
