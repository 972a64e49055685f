/*
 * Holds an OAuth token response and derives two local-time expiry moments from it, one for the
 * token and one for the refresh token. Each expiry is the Unix epoch plus not_before seconds,
 * converted to local time, plus the matching expires_in seconds. The expires_in setters compute
 * their date from whatever not_before holds at that moment, so not_before must be assigned first.
 * recalculateDates reruns both computations once every field is in place. The two dates are
 * read-only and kept out of both serialization and database mapping.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuabeTix.Backup.Schema
{
    [Serializable]
    [DataContract]
    public class AccessOauthToken: BaseEntity
    {
        private int _id_token_expires_in;
        private int _refresh_token_expires_in;

        private DateTime _tokenExpiresDate;
        private DateTime _refreshTokenExpiresDate;
        public AccessOauthToken()
        {
            // Every instance gets this same fixed ID rather than a new one.
            this.ID = new Guid("1518D9A9-CAED-4682-9B9B-7278BC91F44A");
        }

        [DataMember]
        public string id_token { get; set; }
        [DataMember]
        public string token_type { get; set; }
        [DataMember]
        public long not_before { get; set; }

        [DataMember]
        public int id_token_expires_in
        {
            get
            {
                return _id_token_expires_in;
            }
            set
            {
                _id_token_expires_in = value;
                // Example: not_before 1000 and a value of 3600 give the epoch plus 4600 seconds,
                // expressed in local time.
                _tokenExpiresDate = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                _tokenExpiresDate = _tokenExpiresDate.AddSeconds(this.not_before).ToLocalTime();
                _tokenExpiresDate = _tokenExpiresDate.AddSeconds(_id_token_expires_in);
            }
        }

        [DataMember]
        public string profile_info { get; set; }
        [DataMember]
        public string scope { get; set; }
        [DataMember]
        public string refresh_token { get; set; }
        [DataMember]
        public int refresh_token_expires_in
        {
            get
            {
                return _refresh_token_expires_in;
            }
            set
            {
                _refresh_token_expires_in = value;
                _refreshTokenExpiresDate = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                _refreshTokenExpiresDate = _refreshTokenExpiresDate.AddSeconds(not_before).ToLocalTime();
                _refreshTokenExpiresDate = _refreshTokenExpiresDate.AddSeconds(_refresh_token_expires_in);
            }
        }

        [IgnoreDataMember]
        [NotMapped]
        public DateTime tokenExpiresDate
        {
            get
            {
                return _tokenExpiresDate;
            }
        }

        [IgnoreDataMember]
        [NotMapped]
        public DateTime refreshTokenExpiresDate
        {
            get
            {
                return _refreshTokenExpiresDate;
            }
        }

        /// <summary>
        /// Rebuilds both expiry dates from the current not_before and the stored expires_in values.
        /// Call it after not_before changes, or after the fields were filled in an order where an
        /// expires_in setter ran before not_before.
        /// </summary>
        public void recalculateDates()
        {
            _tokenExpiresDate = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            _tokenExpiresDate = _tokenExpiresDate.AddSeconds(this.not_before).ToLocalTime();
            _tokenExpiresDate = _tokenExpiresDate.AddSeconds(_id_token_expires_in);
            _refreshTokenExpiresDate = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            _refreshTokenExpiresDate = _refreshTokenExpiresDate.AddSeconds(not_before).ToLocalTime();
            _refreshTokenExpiresDate = _refreshTokenExpiresDate.AddSeconds(_refresh_token_expires_in);
        }
    }
}
