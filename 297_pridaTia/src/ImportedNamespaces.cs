// The namespaces eClub.Administration and Administration, which DashboardGraphTabDetails imports and uses nothing
// from; no part holds them, so they are declared empty.
namespace eClub.Administration { }
namespace Administration { }
