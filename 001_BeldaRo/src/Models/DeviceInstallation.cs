using System.Collections.Generic;

namespace BeldaRo.Models
{
    /// <summary>
    /// The device's push identity: its id, platform and push token, with the tags asked for.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
    }
}
