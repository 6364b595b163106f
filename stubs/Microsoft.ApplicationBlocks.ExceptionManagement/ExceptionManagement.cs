// Stand-in for the Exception Management Application Block (Microsoft.ApplicationBlocks.ExceptionManagement),
// which no registry serves. Part 240 names its namespace in a using directive and calls nothing in it,
// so the namespace holds one internal type that only makes it exist.
namespace Microsoft.ApplicationBlocks.ExceptionManagement { class Named { } }
