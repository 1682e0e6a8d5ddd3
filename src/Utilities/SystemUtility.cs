using System.Threading;

namespace Torritix.SupportAssist.Client.Utilities
{
    public static class SystemUtility
    {
        private static Mutex _instanceMutex;

        /// <summary>
        /// Takes the machine-wide mutex named after id; true when this process created it.
        /// </summary>
        public static bool IsFirstInstance(string id)
        {
            _instanceMutex = new Mutex(true, @"Global\" + id, out bool createdNew);
            return createdNew;
        }

        /// <summary>
        /// Releases and disposes the mutex taken by IsFirstInstance.
        /// </summary>
        public static void ReleaseMutex()
        {
            _instanceMutex?.ReleaseMutex();
            _instanceMutex?.Dispose();
            _instanceMutex = null;
        }
    }
}
