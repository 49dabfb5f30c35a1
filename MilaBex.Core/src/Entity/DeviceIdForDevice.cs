/*
 * Groups a nullable identifier with two strings for software type and release version, each kept
 * in its own backing field without validation.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class DeviceIdForDevice
    {
        /// <summary>
        /// Nullable, so null means no identifier has been assigned yet.
        /// </summary>
        private Guid? _FinalIdentifier;

        public Guid? FinalIdentifier
        {
            get { return this._FinalIdentifier; }
            set { this._FinalIdentifier = value; }
        }
        private string _SoftwareType;

        public string SoftwareType
        {
            get { return this._SoftwareType; }
            set { this._SoftwareType = value; }
        }
        private string _ReleaseVersion;

        public string ReleaseVersion
        {
            get { return this._ReleaseVersion; }
            set { this._ReleaseVersion = value; }
        }
    }
}
