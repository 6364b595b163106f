// CLImport.CLclass and CLImport.SPRcls: 063's pages name them only in using aliases (`using CL = CLImport.CLclass;`)
// and call nothing of them; no part holds them, so they are declared here with no members.
namespace CLImport
{
    public static class CLclass { }
    public static class SPRcls { }
}
