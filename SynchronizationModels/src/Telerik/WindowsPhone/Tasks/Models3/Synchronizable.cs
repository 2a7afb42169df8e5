using System;
using System.Runtime.Serialization;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    /// <summary>
    /// Links one object's client integer ID with its server string ID.
    /// </summary>
    public interface ISynchronizable
    {
        /// <summary>
        /// The ID of the synchronized object on the server
        /// </summary>
        string RemoteId { get; set; }

        /// <summary>
        /// The ID of the object on the client
        /// </summary>
        int LocalId { get; set; }
        
        /// <summary>
        /// Used to decide which side changed since the last sync.
        /// </summary>
        DateTime LastModificationDate { get; set; }
    }

    [DataContract]
    public class Synchronizable : ISynchronizable
    {
        [DataMember]
        public string RemoteId { get; set; }

        [DataMember]
        public int LocalId { get; set; }

        [DataMember]
        public DateTime LastModificationDate { get; set; }
    }
}
