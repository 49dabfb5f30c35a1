/*
 * Holds one user's sync preference, sync interval and deletion state, plus source tags, a revision
 * and an access token with its expiry time, all as fields behind get/set properties that do no
 * validation.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class UserSyncSettings
    {
        private int syncSettingsId;
        private int userId;
        /// <summary>
        /// IsAutoSync is a bool?, so an unset value is null, which is distinct from an explicit
        /// false.
        /// </summary>
        private bool? isAutoSync;
        private int syncTimeInterval;
        /// <summary>
        /// IsDeleted is an int here, not a bool, so callers compare it against numbers; it defaults
        /// to 0.
        /// </summary>
        private int isDeleted;
        private DateTime? globalTime;
        private string source;
        private string updatedSource;
        private int revision;
        private string accessToken;
        /// <summary>
        /// The token and its expiry are stored independently; nothing here checks the expiry or
        /// clears the token when it passes.
        /// </summary>
        private DateTime? accessTokenExpirationDateTime;

        public int SyncSettingsId { get { return this.syncSettingsId; } set { this.syncSettingsId = value; } }
        public int UserId { get { return this.userId; } set { this.userId = value; } }
        public bool? IsAutoSync { get { return this.isAutoSync; } set { this.isAutoSync = value; } }
        public int SyncTimeInterval { get { return this.syncTimeInterval; } set { this.syncTimeInterval = value; } }
        public int IsDeleted { get { return this.isDeleted; } set { this.isDeleted = value; } }
        public DateTime? GlobalTime { get { return this.globalTime; } set { this.globalTime = value; } }
        public string Source { get { return this.source; } set { this.source = value; } }
        public string UpdatedSource { get { return this.updatedSource; } set { this.updatedSource = value; } }
        public int Revision { get { return this.revision; } set { this.revision = value; } }
        public string AccessToken { get { return this.accessToken; } set { this.accessToken = value; } }
        public DateTime? AccessTokenExpirationDateTime { get { return this.accessTokenExpirationDateTime; } set { this.accessTokenExpirationDateTime = value; } }
    }
}
