// Stand-in for the MHLab PATCH launcher library: only its namespaces, which UpdateChecker imports.
namespace MHLab.Patch.Core.Client
{
    public class Placeholder { }
}

namespace MHLab.Patch.Core.Client.Models
{
    public class Placeholder { }
}
