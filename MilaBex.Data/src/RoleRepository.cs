/*
 * Reads each role not flagged as deleted from RoleMaster and maps every row to a UserRole. Any
 * exception is logged and turned into a null return.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace MilaBex.Data
{
    public class RoleRepository
    {
        /// <summary>
        /// Replaced on every GetAllRole call, so it holds only the latest call's connection object.
        /// </summary>
        ConnectionClass oConnectionClass;
        public List<UserRole> GetAllRole()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string SelectString = string.Empty;
                SelectString = "select RoleId,RoleName from RoleMaster where IsDeleted=false";
                DataTable dt = new DataTable();
                // Only the first table of the result set is read.
                dt = oConnectionClass.ExecuteQuery(SelectString).Tables[0];
                // A DBNull RoleId makes Field<int> throw, which ends in the catch block.
                return dt.AsEnumerable().Select(data => new UserRole
                {
                    RoleId = data.Field<int>("RoleId"),
                    RoleName = data.Field<string>("RoleName")
                }).ToList();
            }
            catch (System.Exception objExec)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, objExec);
                // Callers must check for null. A query with no matching rows yields an empty list
                // instead.
                return null;
            }
        }
    }
}
