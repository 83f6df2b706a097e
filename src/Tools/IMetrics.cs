using System.Collections.Generic;

namespace dordanix.Tools
{
    /// <summary>
    /// Platform hook for screen density and push payloads.
    /// </summary>
    public interface IMetrics
    {
        double getXdpi();

        double getYdpi();

        void acquirePushNotification(IDictionary<string, object> parameters);
    }
}
