/*
 * Holds subscription settings that are serialized between services; the provider type IDs are in
 * ConstProviderType. During serialization the connection string is encrypted through a shared
 * AES256Utils, and it is decrypted again afterwards. In memory it stays plain text, and in the
 * serialized output it is ciphertext.
 */
using System;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    public class ConstProviderType
    {
        public const int SQL_DATABASE_ID = 1;
        public const int BLOB_FILE_ID = 2;
    }

    [DataContract]
    public class SuscriptionParams
    {
        /// <summary>
        /// Static fields initialize in the order written, so these three must stay above
        /// aes256Utils, which reads them when it is built.
        /// </summary>
        private static byte[] saltBytes= new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private static int addedRandomBytesSize= 4;
        private static String password= "PLACEHOLDER_PASSWORD";
        private static AES256Utils aes256Utils= new AES256Utils(saltBytes, addedRandomBytesSize, password);

        public SuscriptionParams() { }
        
        /// <summary>
        /// Both constructors give ID a fresh GUID. The shorter one leaves NamespaceContext and
        /// PlugginID at their defaults, and the parameterless one sets nothing.
        /// </summary>
        public SuscriptionParams(String connectionString
            , String description
            , String name
            , String namespaceContext
            , Guid plugginID
            , int suscriptionType
            , String url) {
            ConnectionString = connectionString;
            Description = description;
            Name = name;
            NamespaceContext = namespaceContext;
            PlugginID = plugginID;
            SuscriptionType = suscriptionType;
            URL = url;
            ID = Guid.NewGuid();
        }

        public SuscriptionParams(String connectionString
            , String description
            , String name
            , int suscriptionType
            , String url) {
            ConnectionString = connectionString;
            Description = description;
            Name = name;
            SuscriptionType = suscriptionType;
            URL = url;
            ID = Guid.NewGuid();
        }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public int SuscriptionType { get; set; }

        [DataMember]
        public String ConnectionString { get; set; }

        [DataMember]
        public String NamespaceContext { get; set; }

        [DataMember]
        public String URL { get; set; }

        [DataMember]
        public Guid PlugginID { get; set; }

        [DataMember]
        public Guid ID { get; set; }

        #region serialization
        [OnSerializing]
        internal void OnSerializing(StreamingContext context)
        {
            // Runs before the serializer reads the members, so the written ConnectionString is the
            // encrypted text.
            ConnectionString = aes256Utils.EncryptText(ConnectionString);
        }

        [OnSerialized]
        internal void OnSerialized(StreamingContext context)
        {
            // Restores plain text on the sender after writing; without this the object would keep
            // the ciphertext.
            ConnectionString = aes256Utils.DecryptText(ConnectionString);
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // On the receiving side, turns the received ciphertext back into plain text.
            ConnectionString = aes256Utils.DecryptText(ConnectionString);
        }
        #endregion
    }
}
