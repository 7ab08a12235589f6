/*
 * Builds the ResetToReady request, which carries no payload, and maps the reply to success or an
 * error code.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// ResetToReady命令实现
    /// </summary>
    internal class ResetToReady : CommandBase
    {
        public const byte CODE = 0x26;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ResetToReady()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建ResetToReady命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID（可选）</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[]? uid = null)
        {
            // The UID is optional here. A null UID or a length other than 8 gives flags 0x00, and
            // BuildFrame receives the UID as passed.
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 构建ResetToReady命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">附加参数（未使用）</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // Any param bytes are dropped, so this command sends only flags, code and UID.
            return BuildFrame(flags, CommandCode, uid);
        }

        /// <summary>
        /// 解析命令响应
        /// </summary>
        /// <param name="response">响应数据</param>
        /// <returns>命令结果</returns>
        public override CommandResponse ParseResponse(byte[] response)
        {
            // An empty reply counts as an error here, unlike StayQuiet, which treats an empty
            // reply as success.
            if (response.Length < 1)
                return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                // GetErrorCode returning null is reported as UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
