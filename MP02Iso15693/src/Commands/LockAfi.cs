/*
 * Builds the LockAfi request frame and reads the reply. Both BuildCommand overloads pass flags,
 * code 0x28 and an optional UID to CommandBase.BuildFrame. ParseResponse only separates success
 * from error and returns no data.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// LockAfi命令实现
    /// </summary>
    internal class LockAfi : CommandBase
    {
        public const byte CODE = 0x28;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LockAfi()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建LockAfi命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID（可选）</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[]? uid = null)
        {
            // A null UID, or one whose length is not 8, yields flags 0x00. A 7-byte UID, for
            // example, still reaches BuildFrame unchanged.
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 构建LockAfi命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">附加参数（未使用）</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // param is not forwarded, so this frame carries only flags, code and UID.
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 解析命令响应
        /// </summary>
        /// <param name="response">响应数据</param>
        /// <returns>命令结果</returns>
        public override CommandResponse ParseResponse(byte[] response)
        {
            if (response.Length < 1)
                return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                // If GetErrorCode gives null, the result falls back to UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
