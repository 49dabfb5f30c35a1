using System;
using MilaBex.Core;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// Methods the header's device transfer shares with the rest of the client.
    /// </summary>
    internal class CommonMethods
    {
        /// <summary>
        /// Writes the device of the data transfer (GeneralDeclaration.selectedDataTransferDevice) to
        /// the application log before its result is examined. A failure to write is logged as an
        /// error and never stops the transfer.
        /// </summary>
        public static void WriteLog()
        {
            try
            {
                if (GeneralDeclaration.selectedDataTransferDevice != null)
                    HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, "Data transfer from device : " + GeneralDeclaration.selectedDataTransferDevice.DeviceName);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
    }
}
