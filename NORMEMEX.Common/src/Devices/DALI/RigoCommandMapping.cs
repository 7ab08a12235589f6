using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.Common.Devices.DALI;

/// <summary>
/// Translates between DALI opcodes and the command IDs of the third-party file format. Special
/// command IDs start at 0x100, while ordinary commands use the opcode itself.
/// </summary>
public static class RigoCommandMapping
{
    // 特殊命令映射表: Rigo CommandID(uint) -> DALI操作码(byte)
    private static readonly Dictionary<uint, byte> SpecialRigoIdToOpcode = new()
    {
        // 特殊命令Special (0x100-0x114)
        { 0x100, 0xA1 }, // TERMINATE
        { 0x101, 0xA3 }, // DTR0
        { 0x102, 0xA5 }, // INITIALISE
        { 0x103, 0xA7 }, // RANDOMISE
        { 0x104, 0xA9 }, // COMPARE
        { 0x105, 0xAB }, // WITHDRAW
        { 0x106, 0xAD }, // PING
        { 0x108, 0xB1 }, // SEARCHADDRH
        { 0x109, 0xB3 }, // SEARCHADDRM
        { 0x10A, 0xB5 }, // SEARCHADDRL
        { 0x10B, 0xB7 }, // PROGRAM SHORT ADDRESS
        { 0x10C, 0xB9 }, // VERIFY SHORT ADDRESS
        { 0x10D, 0xBB }, // QUERY SHORT ADDRESS
        { 0x10E, 0xBD }, // PHYSICAL SELECTION
        { 0x110, 0xC1 }, // ENABLE DEVICE TYPE
        { 0x111, 0xC3 }, // DTR1
        { 0x112, 0xC5 }, // DTR2
        { 0x113, 0xC7 }, // WRITE MEMORY LOCATION
        { 0x114, 0xC9 }  // WRITE MEMORY LOCATION NO REPLY
    };

    // DALI操作码到Rigo CommandID的反向映射
    private static readonly Dictionary<byte, uint> SpecialOpcodeToRigoId;

    /// <summary>
    /// The reverse map assumes each opcode appears once; ToDictionary throws on a duplicate value.
    /// </summary>
    static RigoCommandMapping()
    {
        // 构建反向映射
        SpecialOpcodeToRigoId = SpecialRigoIdToOpcode
            .ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
    }

    /// <summary>
    /// 获取Rigo CommandID
    /// </summary>
    /// <param name="opcode">DALI操作码</param>
    /// <param name="mode">地址类型</param>
    /// <param name="param">特殊命令参数</param>
    /// <param name="isDPAC">是否为DAPC命令</param>
    /// <returns>Rigo CommandID</returns>
    public static uint GetRigoCommandId(byte opcode, AddressMode mode, byte param = 0, bool isDPAC = false)
    {
        // 特殊命令: 查特殊命令码表
        if (mode == AddressMode.Special)
        {
            if (SpecialOpcodeToRigoId.TryGetValue(opcode, out var rigoId))
                return rigoId;
            // An unknown special opcode is written as its raw value, below 0x100, so it reads back
            // as an ordinary command.
            return opcode; // 未知特殊命令直接使用opcode
        }

        // SetDTR: 0x10 + param
        if (opcode == 0x19)
        {
            // For example param 3 gives ID 0x13. A param above 15 runs past 0x1F and will not read
            // back as 0x19.
            return 0x10u + param;
        }

        // 广播DAPC(isDPAC=true): 返回999用于区分广播和短地址
        if (opcode == 0 && isDPAC)
        {
            // Without this marker DAPC (opcode 0) and command ID 0 could not be told apart.
            return 999;
        }

        // 通用命令: 直接使用DALI操作码（0-255）
        return opcode;
    }

    /// <summary>
    /// 获取DALI操作码和参数
    /// </summary>
    /// <param name="rigoCommandId">Rigo CommandID</param>
    /// <param name="param">输出SetDTR参数</param>
    /// <returns>DALI操作码</returns>
    public static byte GetDaliOpcode(uint rigoCommandId, out byte param)
    {
        param = 0;

        // 特殊命令 (>=256)
        if (rigoCommandId >= 256)
        {
            if (SpecialRigoIdToOpcode.TryGetValue(rigoCommandId, out var daliOpcode))
                return daliOpcode;
            // For example an unknown ID 0x1A5 gives opcode 0xA5.
            return (byte)(rigoCommandId & 0xFF); // 未知特殊命令直接截取低8位
        }

        // SetDTR (0x10-0x1F用于SetDTR参数0-15)
        if (rigoCommandId >= 0x10 && rigoCommandId <= 0x1F)
        {
            param = (byte)(rigoCommandId - 0x10);
            return 0x19;
        }

        // 通用命令 (0x00-0xFF): 直接返回ID
        return (byte)rigoCommandId;
    }

    /// <summary>
    /// 判断是否为特殊命令
    /// </summary>
    /// <param name="opcode">DALI操作码</param>
    /// <returns>是否为特殊命令</returns>
    public static bool IsSpecialOpcode(byte opcode)
    {
        return opcode >= 0xA0 && opcode <= 0xFF;
    }

    /// <summary>
    /// 判断命令是否带参数
    /// </summary>
    /// <param name="opcode">DALI操作码</param>
    /// <returns>是否带参数</returns>
    public static bool HasParameter(byte opcode)
    {
        return opcode == 0xA3;
    }
}
