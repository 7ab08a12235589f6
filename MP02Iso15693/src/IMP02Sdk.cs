using System.Runtime.InteropServices;
using MP02Iso15693.Models;

namespace MP02Iso15693;

/// <summary>
/// MP02 SDK接口
/// </summary>
[ComVisible(true)]
[Guid("F5A9B7CC-1234-5678-90AB-CDEF12345678")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IMP02Sdk : IDisposable
{
    /// <summary>
    /// 是否已连接
    /// </summary>
    [DispId(1)]
    bool IsConnected { get; }

    /// <summary>
    /// 连接设备
    /// </summary>
    /// <returns>连接是否成功</returns>
    [DispId(2)]
    bool Connect();

    /// <summary>
    /// 发现标签
    /// </summary>
    /// <returns>标签信息数组</returns>
    [DispId(4)]
    TagInfo[] Inventory();

    /// <summary>
    /// 使标签进入静默状态
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <returns>操作是否成功</returns>
    [DispId(5)]
    bool StayQuiet(byte[] uid);

    /// <summary>
    /// 读取单个块（默认包含锁定状态）
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="blockAddress">块地址</param>
    /// <param name="includeLockStatus">是否包含锁定状态</param>
    /// <returns>读取结果</returns>
    [DispId(6)]
    IMemoryBlock ReadSingleBlock(byte[] uid, byte blockAddress, bool includeLockStatus = true);

    /// <summary>
    /// 写入单个块
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="blockAddress">块地址</param>
    /// <param name="data">数据（必须为4字节）</param>
    /// <returns>写入是否成功</returns>
    [DispId(7)]
    bool WriteSingleBlock(byte[] uid, byte blockAddress, byte[] data);

    /// <summary>
    /// 读取多个块（默认包含锁定状态）
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="startBlockAddress">起始块地址</param>
    /// <param name="blockCount">块数量</param>
    /// <param name="includeLockStatus">是否包含锁定状态</param>
    /// <returns>读取结果</returns>
    [DispId(8)]
    IMemoryBlock ReadMultipleBlocks(byte[] uid, byte startBlockAddress, byte blockCount, bool includeLockStatus = true);

    /// <summary>
    /// 写入多个块
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="startBlockAddress">起始块地址</param>
    /// <param name="blockCount">块数量</param>
    /// <param name="data">数据（长度必须为4的倍数）</param>
    /// <returns>写入是否成功</returns>
    [DispId(9)]
    bool WriteMultipleBlocks(byte[] uid, byte startBlockAddress, byte blockCount, byte[] data);

    /// <summary>
    /// 锁定块
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="blockAddress">块地址</param>
    /// <returns>锁定操作是否成功</returns>
    [DispId(10)]
    bool LockBlock(byte[] uid, byte blockAddress);

    /// <summary>
    /// 复位到就绪状态
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <returns>操作是否成功</returns>
    [DispId(11)]
    bool ResetToReady(byte[] uid);

    /// <summary>
    /// 选择标签
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <returns>操作是否成功</returns>
    [DispId(12)]
    bool Select(byte[] uid);

    /// <summary>
    /// 写入AFI
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <param name="afi">AFI值</param>
    /// <returns>写入是否成功</returns>
    [DispId(13)]
    bool WriteAfi(byte[] uid, byte afi);

    /// <summary>
    /// 锁定AFI
    /// </summary>
    /// <param name="uid">目标标签UID</param>
    /// <returns>锁定操作是否成功</returns>
    [DispId(14)]
    bool LockAfi(byte[] uid);

    /// <summary>
    /// 设置板载天线的方向
    /// </summary>
    /// <param name="flag">柜子的使用方式</param>
    void SetTopOrFront(byte flag);
    
    /// <summary>
    /// 通信异常事件
    /// </summary>
    event EventHandler<Exception>? CommunicationErrorOccurred;
    
    /// <summary>
    /// 命令执行异常事件
    /// </summary>
    event EventHandler<Exception>? CommandErrorOccurred;
}
