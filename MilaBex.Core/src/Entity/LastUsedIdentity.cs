/*
 * Holds a table name and a user ID with an integer counter and its own ID, through plain get/set
 * properties that do no validation.
 */
namespace MilaBex.Core.Entity
{
    public class LastUsedIdentity
    {
        private int lastUsedIdentityId;
        private string tableName;
        private int counter;
        private int userId;

        public int LastUsedIdentityId { get { return this.lastUsedIdentityId; } set { this.lastUsedIdentityId = value; } }
        public string TableName { get { return this.tableName; } set { this.tableName = value; } }
        /// <summary>
        /// Counter changes only when a caller sets it; nothing here increments it.
        /// </summary>
        public int Counter { get { return this.counter; } set { this.counter = value; } }
        public int UserId { get { return this.userId; } set { this.userId = value; } }
    }
}
