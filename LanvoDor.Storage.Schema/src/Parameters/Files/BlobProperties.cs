/*
 * Plain holder of a blob's name, length, encoding and last-modified time, without data contract
 * attributes.
 */
using System;

namespace LanvoDor.Storage.Schema.Parameters.Files
{
    public class BlobProperties
    {
        public string ContentEncoding { get; set; }
        public DateTime LastModified { get; set; }
        public long Length { get; set; }
        public string Name { get; set; }
    }
}
