using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One row of the user details table of the PDF export: three label and value pairs, in that order.
    /// </summary>
    public class PDFExportUserInformation
    {
        public List<string> headerAndValues { get; set; }
    }
}
