namespace MP02Iso15693
{
    /// <summary>
    /// ISO15693标准规定的错误代码
    /// </summary>
    public enum ErrorCode : byte
    {
        /// <summary>
        /// 命令不支持
        /// </summary>
        TheCommandIsNotSupported = 0x01,

        /// <summary>
        /// 命令未识别
        /// </summary>
        TheCommandIsNotRecognized = 0x02,

        /// <summary>
        /// 选项不支持
        /// </summary>
        OptionNotSupported = 0x03,

        /// <summary>
        /// 未知错误
        /// </summary>
        UnknownError = 0x04,

        /// <summary>
        /// 块不可用
        /// </summary>
        BlockNotAvailable = 0x10,

        /// <summary>
        /// 块已锁定
        /// </summary>
        BlockAlreadyLocked = 0x11,

        /// <summary>
        /// 块被锁定
        /// </summary>
        BlockLocked = 0x12,

        /// <summary>
        /// 数据溢出
        /// </summary>
        DataOverflow = 0x13,

        /// <summary>
        /// 供电不足
        /// </summary>
        InsufficientPower = 0x14,

        /// <summary>
        /// AFI编程中
        /// </summary>
        AFIProgramming = 0x15,

        /// <summary>
        /// AFI已编程
        /// </summary>
        AFIProgrammed = 0x16,

        /// <summary>
        /// 块编程中
        /// </summary>
        BlockProgramming = 0x17,

        /// <summary>
        /// 块已编程
        /// </summary>
        BlockProgrammed = 0x18,

        /// <summary>
        /// 块未编程
        /// </summary>
        BlockNotProgrammed = 0x19,

        /// <summary>
        /// 无效块地址
        /// </summary>
        InvalidBlockAddress = 0x1A,

        /// <summary>
        /// 无效AFI
        /// </summary>
        InvalidAFI = 0x1B,

        /// <summary>
        /// 无效MSB
        /// </summary>
        InvalidMSB = 0x1C
    }

    /// <summary>
    /// 命令标志位
    /// </summary>
    [Flags]
    public enum CommandFlags : byte
    {
        /// <summary>
        /// 地址模式
        /// </summary>
        AddressFlag = 0x00
    }

    /// <summary>
    /// 应答标志位
    /// </summary>
    [Flags]
    public enum ResponseFlags : byte
    {
        /// <summary>
        /// 命令执行出错
        /// </summary>
        ErrorFlag = 0x01,

        /// <summary>
        /// 保留位1
        /// </summary>
        NbRFFU1 = 0x02,

        /// <summary>
        /// 保留位2
        /// </summary>
        NbRFFU2 = 0x04,

        /// <summary>
        /// RF上下行速率
        /// </summary>
        DataRateHigh = 0x08,

        /// <summary>
        /// 子载波序号
        /// </summary>
        SubcarrierHigh = 0x10,

        /// <summary>
        /// 协议扩展标志
        /// </summary>
        ProtocolExtension = 0x20,

        /// <summary>
        /// AFI标志
        /// </summary>
        AFI = 0x40,

        /// <summary>
        /// DSFID标志
        /// </summary>
        DSFID = 0x80
    }

    /// <summary>
    /// 数据传输速率
    /// </summary>
    public enum DataRate
    {
        /// <summary>
        /// 低速率 (26.48 kb/s)
        /// </summary>
        Low = 0x00,

        /// <summary>
        /// 高速率 (52.97 kb/s)
        /// </summary>
        High = 0x01
    }

    /// <summary>
    /// 子载波模式
    /// </summary>
    public enum SubcarrierMode
    {
        /// <summary>
        /// 单子载波
        /// </summary>
        OneSubcarrier = 0x00,

        /// <summary>
        /// 双子载波
        /// </summary>
        TwoSubcarriers = 0x01
    }
}
