namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One row of RoleMaster.
    /// </summary>
    public class UserRole
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
    }
}
