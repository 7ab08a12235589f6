using System.Runtime.InteropServices;

namespace MP02Iso15693.Models
{
    /// <summary>
    /// 内存块接口
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A9B7CA-1234-5678-90AB-CDEF12345678")]
    public interface IMemoryBlock
    {
        /// <summary>
        /// 块号
        /// </summary>
        [DispId(1)]
        byte BlockNumber { get; set; }
        
        /// <summary>
        /// 数据
        /// </summary>
        [DispId(2)]
        byte[] Data { get; set; }
        
        /// <summary>
        /// 是否已锁定
        /// </summary>
        [DispId(3)]
        bool IsLocked { get; set; }
        
        /// <summary>
        /// 十六进制数据字符串
        /// </summary>
        [DispId(4)]
        string DataAsHex { get; }
    }
}
