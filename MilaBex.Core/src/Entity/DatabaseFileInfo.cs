using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One data file found on the machine, with the file dates used to pick the newest.
    /// </summary>
    public class DatabaseFileInfo
    {
        public string DatabasePath { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
