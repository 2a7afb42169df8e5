/*
 * Settings for connecting to an Outlook server; by default SSL is required and the time zone is
 * the device's local standard name. Password is a data member but is excluded from Sterling
 * storage, while EncryptedPassword carries no DataMember and is left out of data contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Wintellect.Sterling.Serialization;

namespace SynchronizationModels.Outlook
{
    [DataContract]
    [KnownType(typeof(OutlookConnectionInfo))]
    public class OutlookConnectionInfo
    {
        public OutlookConnectionInfo()
        {
            this.RequireSSL = true;
            // Only the standard name is kept, not the daylight name.
            this.TimeZoneStandardName = TimeZoneInfo.Local.StandardName;
        }

        [DataMember]
        public Uri ServerUri { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        [SterlingIgnore]
        public string Password { get; set; }

        public byte[] EncryptedPassword { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public bool RequireSSL { get; set; }

        [DataMember]
        public string TimeZoneStandardName { get; set; }

        public void SetPlainPassword(string password)
        {
            this.Password = password;
        }
    }
}
