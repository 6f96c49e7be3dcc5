// Stand-in for Jotunn, the modding library whose synchronization manager sends a server's
// admin-only settings to each client and reports when they have arrived.
using System;

namespace Jotunn.Managers
{
    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public bool InitialSynchronization { get; set; }
    }

    public static class SynchronizationManager
    {
        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        /// <summary>The server's configuration has been received and applied on this client.</summary>
        public static void ReceiveServerConfiguration(bool initial)
        {
            OnConfigurationSynchronized?.Invoke(null, new ConfigurationSynchronizationEventArgs { InitialSynchronization = initial });
        }
    }
}
