using System;
using System.Runtime.InteropServices;

namespace MP02Iso15693.Models
{
    /// <summary>
    /// Memory block data (4 bytes)
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A9B7CB-1234-5678-90AB-CDEF12345678")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MemoryBlock : IMemoryBlock
    {
        /// <summary>
        /// Block lock status
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Block number/address
        /// </summary>
        public byte BlockNumber { get; set; }

        /// <summary>
        /// Block data (4 bytes)
        /// </summary>
        public byte[] Data { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Hexadecimal representation of data
        /// </summary>
        public string DataAsHex =>
            Data.Length > 0 ? BitConverter.ToString(Data).Replace("-", string.Empty) : string.Empty;
    }

}
