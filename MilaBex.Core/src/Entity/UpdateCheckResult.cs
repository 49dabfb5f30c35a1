namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Answer of the update check: the status, an error text and the address of the new version.
    /// </summary>
    public class UpdateCheckResult
    {
        public Enums.UpdateCheckStatus UpdateResult { get; set; }
        public string ErrorString { get; set; }
        public string DownloadUrl { get; set; }
    }
}
