/*
 * Holds one version string; it is null until set and is stored unchecked.
 */
namespace MilaBex.Core.Entity
{
    public class CurrentVersion
    {
        private string _currentVersion;

        public string currentVersion
        {
            get { return this._currentVersion; }
            set { this._currentVersion = value; }
        }
    }
}
