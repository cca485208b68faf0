/*
 * Token pairs and path metadata, kept as plain settable values.
 */
using System;
using System.Collections.Generic;

namespace DropNet.Models
{
    public class UserLogin
    {
        public string Token { get; set; }
        public string Secret { get; set; }
    }

    public class MetaData
    {
        public string Path { get; set; }
        public bool Is_Dir { get; set; }
        public bool Is_Deleted { get; set; }
        public long Bytes { get; set; }
        public string Size { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<MetaData> Contents { get; set; }
    }
}
