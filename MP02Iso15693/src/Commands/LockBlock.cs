/*
 * Builds the LockBlock request, whose payload is a single block number, and reduces the reply to
 * success or an error code. No data is returned on success.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// LockBlock命令实现
    /// </summary>
    internal class LockBlock : CommandBase
    {
        public const byte CODE = 0x22;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LockBlock()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建LockBlock命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <param name="blockNumber">块号</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid, byte blockNumber)
        {
            // uid?.Length is null for a null UID, so the test is false and the flags become 0x00.
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            // The payload is one byte: locking block 3 sends the data array { 0x03 } after the
            // UID.
            var data = new byte[] { blockNumber };
            return BuildFrame(flags, CommandCode, uid, data);
        }

        /// <summary>
        /// 构建LockBlock命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">块号参数</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // param goes to BuildFrame as given with no length check, so the caller supplies the
            // block number byte.
            return BuildFrame(flags, CommandCode, uid, param);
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
                // A null error code from GetErrorCode is reported as UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
