/*
 * Builds the ReadMultipleBlocks request from a start block and a count. ParseResponse separates
 * error replies from successful ones and passes a successful reply back as the raw response bytes.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// ReadMultipleBlocks命令实现
    /// </summary>
    internal class ReadMultipleBlocks : CommandBase
    {
        public const byte CODE = 0x23;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReadMultipleBlocks()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建ReadMultipleBlocks命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <param name="startBlock">起始块号</param>
        /// <param name="blockCount">块数量</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid, byte startBlock, byte blockCount)
        {
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            // The payload order is start block, then count: reading 4 blocks from block 2 sends {
            // 0x02, 0x04 }. Both are single bytes, so the count cannot exceed 255.
            var data = new byte[] { startBlock, blockCount };
            return BuildFrame(flags, CommandCode, uid, data);
        }

        /// <summary>
        /// 构建ReadMultipleBlocks命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">起始块号和块数量</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // param is forwarded without a length check, in place of the start-then-count array
            // the other overload builds.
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
                // A null code from GetErrorCode becomes UnknownError.
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            // The whole response array becomes the success payload, with no length check beyond
            // the empty test above.
            return CommandResponse.Success(response);
        }
    }
}
