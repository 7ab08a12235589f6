/*
 * Builds the Select request, which must always name one tag. Both overloads throw
 * ArgumentException unless the UID is exactly 8 bytes, then frame flags, code 0x25 and the UID
 * with no payload. ParseResponse returns only success or an error code.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// Select命令实现
    /// </summary>
    internal class Select : CommandBase
    {
        public const byte CODE = 0x25;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Select()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建Select命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid)
        {
            // A null or wrongly sized UID fails here before any frame is built; for example, a
            // 4-byte array throws with parameter name uid.
            if (uid == null || uid.Length != 8)
                throw new ArgumentException("UID must be 8 bytes", nameof(uid));

            byte flags = (byte)CommandFlags.AddressFlag;
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 构建Select命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">附加参数（未使用）</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // This is the same 8-byte check as in the other overload, so a caller supplying its
            // own flags still cannot omit the UID.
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
            // An empty reply is an error for Select.
            if (response.Length < 1)
                return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                // A null code from GetErrorCode becomes UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
