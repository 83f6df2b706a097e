using dordanix.Tools;

namespace dordanix.Models
{
    /// <summary>
    /// Base class whose ToString lists every property, used in debug logs.
    /// </summary>
    public class StringableModel
    {
        public override string ToString()
        {
            return MyExtensions.ReportAllProperties(this);
        }
    }
}
