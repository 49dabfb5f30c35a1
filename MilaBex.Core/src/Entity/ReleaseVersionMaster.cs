/*
 * Carries one release record: an application name, a numeric version, a version string and a
 * release date, each a plain field behind a get/set property.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class ReleaseVersionMaster
    {
        private int id;
        private string application;
        private short versionNr;
        private string originalVersion;
        /// <summary>
        /// ReleaseDate is a non-nullable DateTime, so an unset record reads DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime releaseDate;

        public int ID { get { return this.id; } set { this.id = value; } }
        public string Application { get { return this.application; } set { this.application = value; } }
        public short VersionNr { get { return this.versionNr; } set { this.versionNr = value; } }
        public string OriginalVersion { get { return this.originalVersion; } set { this.originalVersion = value; } }
        public DateTime ReleaseDate { get { return this.releaseDate; } set { this.releaseDate = value; } }
    }
}
