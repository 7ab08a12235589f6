/*
 * Builds the StayQuiet request, which requires an 8-byte UID in both overloads, and reads its
 * reply. Both an empty array and a non-error reply count as success.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// StayQuiet命令实现
    /// </summary>
    internal class StayQuiet : CommandBase
    {
        public const byte CODE = 0x02;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StayQuiet()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建StayQuiet命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid)
        {
            // Without an 8-byte UID the request throws ArgumentException before framing; null and,
            // say, a 10-byte array both fail.
            if (uid == null || uid.Length != 8)
                throw new ArgumentException("UID must be 8 bytes", nameof(uid));

            byte flags = (byte)CommandFlags.AddressFlag;
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 构建StayQuiet命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">附加参数（未使用）</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // Caller-supplied flags do not bypass the UID check, and param is ignored.
            if (uid == null || uid.Length != 8)
                throw new ArgumentException("UID must be 8 bytes", nameof(uid));

            // 确保设置地址标志
            flags |= (byte)CommandFlags.AddressFlag;

            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 解析命令响应
        /// </summary>
        /// <param name="response">响应数据</param>
        /// <returns>命令结果</returns>
        public override CommandResponse ParseResponse(byte[] response)
        {
            // StayQuiet命令无响应，除非出现错误
            if (response.Length == 0)
                return CommandResponse.Success();

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                // Only a reply flagged as an error fails; a null error code maps to UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            // Any non-empty reply that is not an error, whatever its length, is also reported as
            // success.
            return CommandResponse.Success();
        }
    }
}
