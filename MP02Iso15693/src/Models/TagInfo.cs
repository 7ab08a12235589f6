using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MP02Iso15693.Models
{
    /// <summary>
    /// Tag information from inventory
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A9B7C9-1234-5678-90AB-CDEF12345678")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TagInfo : ITagInfo
    {
        /// <summary>
        /// Tag UID (8 bytes)
        /// </summary>
        public byte[] UID { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Data Storage Format ID
        /// </summary>
        public byte DSFID { get; set; }

        /// <summary>
        /// AFI(Application Family Identifier)
        /// </summary>
        public byte AFI { get; set; }

        /// <summary>
        /// Hexadecimal UID string
        /// </summary>
        public string UIDAsHex =>
            UID.Length == 8 ? BitConverter.ToString(UID).Replace("-", string.Empty) : string.Empty;

        /// <summary>
        /// Whether tag is in selected state
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// whether tag is in quiet state
        /// </summary>
        public bool IsQuiet { get; set; }


    }
}
