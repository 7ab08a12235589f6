using System.Runtime.InteropServices;

namespace MP02Iso15693.Models
{
    /// <summary>
    /// 标签信息接口
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A9B7C8-1234-5678-90AB-CDEF12345678")]
    public interface ITagInfo
    {
        /// <summary>
        /// UID
        /// </summary>
        [DispId(1)]
        byte[] UID { get; set; }
        
        /// <summary>
        /// DSFID
        /// </summary>
        [DispId(2)]
        byte DSFID { get; set; }
        
        /// <summary>
        /// AFI（应用族识别符）
        /// </summary>
        [DispId(3)]
        byte AFI { get; set; }
        
        /// <summary>
        /// 是否已选中
        /// </summary>
        [DispId(4)]
        bool IsSelected { get; set; }
        
        /// <summary>
        /// 是否处于静默状态
        /// </summary>
        [DispId(5)]
        bool IsQuiet { get; set; }
        
        /// <summary>
        /// UID的十六进制字符串
        /// </summary>
        [DispId(6)]
        string UIDAsHex { get; }
    }
}
