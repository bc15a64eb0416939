/*
 * Read-only string properties for assembly metadata; with no setters, each implementer decides how
 * every value is obtained.
 */
namespace Utils.Interfaces
{
    public interface IAssemblyHelper
    {
        string AssemblyProduct { get; }

        string AssemblyCopyright { get; }

        string AssemblyCompany { get; }

        string AssemblyVersion { get; }

        string AssemblyLocation { get; }

        string AssemblyDescription { get; }        
    }
}
