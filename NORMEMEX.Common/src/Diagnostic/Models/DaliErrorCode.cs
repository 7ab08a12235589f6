namespace NORMEMEX.Common.Diagnostic.Models
{
    /// <summary>
    /// None marks a check with no fault; every other value names the failure category for a
    /// diagnostic result.
    /// </summary>
    public enum DaliErrorCode
    {
        None,
        AddressCollision,    // 探测阶段地址碰撞无法寻址
        AddressLost,         // 分配阶段指令无应答（已丢失）
        CommunicationTimeout,// 总线查询超时
        ParameterError,      // 查询回包字节不符合协议长度要求
        DeviceNotSupported,  // 设备不支持修改的参数
        DeviceInternalFault, // 过温、开路、短路
        CommunicationError,  // 主站写后读回失败
        BusFault,            // 总线电压异常
        DataCorrupted        // reply bits corrupted (bit error rate)
    }
}
