/*
 * Holds a single version string in a backing field; it stays null until a caller assigns it.
 */
namespace MilaBex.Core.Entity
{
    public class DeviceSyncVersion
    {
        private string _deviceSyncVersion;

        public string deviceSyncVersion
        {
            get { return this._deviceSyncVersion; }
            set { this._deviceSyncVersion = value; }
        }
    }
}
