/*
 * Builds the WriteSingleBlock request from a block number and 4 data bytes, and reduces the reply
 * to success or an error code. The typed overload validates the data, while the raw overload
 * forwards param unchecked.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// WriteSingleBlock命令实现
    /// </summary>
    internal class WriteSingleBlock : CommandBase
    {
        public const byte CODE = 0x21;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WriteSingleBlock()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建WriteSingleBlock命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <param name="blockNumber">块号</param>
        /// <param name="data">块数据</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid, byte blockNumber, byte[] data)
        {
            // A null array or any length other than 4 throws ArgumentException before the frame is
            // built.
            if (data == null || data.Length != 4)
                throw new ArgumentException("Data must be 4 bytes", nameof(data));

            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            // The payload is the block number followed by the 4 bytes in their given order: block
            // 5 with { 0x11, 0x22, 0x33, 0x44 } gives { 0x05, 0x11, 0x22, 0x33, 0x44 }.
            var param = new byte[5];
            param[0] = blockNumber;
            Array.Copy(data, 0, param, 1, 4);
            
            return BuildFrame(flags, CommandCode, uid, param);
        }

        /// <summary>
        /// 构建WriteSingleBlock命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">块号和数据</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // There is no length check here, so a param shorter or longer than 5 bytes is framed
            // as is.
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
                // Missing error codes are reported as UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
