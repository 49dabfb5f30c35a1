/*
 * Describes one driver by its name, its path and a list of device names tied to it; all three
 * start as null.
 */
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
 public   class DriverInformation
    {

        private List<string> _deviceNames;

        /// <summary>
        /// Singular property name, but it holds the whole list in _deviceNames.
        /// </summary>
        public List<string> DeviceName
        {
            get { return _deviceNames; }
            set { _deviceNames = value; }
        }
        private string _driverPath;

        public string DriverPath
        {
            get { return _driverPath; }
            set { _driverPath = value; }
        }
        private string _driverName;

        public string DriverName
        {
            get { return _driverName; }
            set { _driverName = value; }
        }
    }
}
