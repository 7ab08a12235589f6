using MP02Iso15693;
using MP02Iso15693.Models;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// ReadSingleBlock命令实现
    /// </summary>
    internal class ReadSingleBlock : CommandBase
    {
        /// <summary>
        /// Command code byte used in every frame from this class.
        /// </summary>
        public const byte CODE = 0x20;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReadSingleBlock()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建ReadSingleBlock命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <param name="blockNumber">块号</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid, byte blockNumber)
        {
            // Only an 8-byte UID takes AddressFlag; any other length gives flags 0x00.
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            var data = new byte[] { blockNumber };
            return BuildFrame(flags, CommandCode, uid, data);
        }

        /// <summary>
        /// 构建ReadSingleBlock命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">块号参数</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // The caller supplies the block number in param, unchecked.
            return BuildFrame(flags, CommandCode, uid, param);
        }

        /// <summary>
        /// 解析命令响应
        /// </summary>
        /// <param name="response">响应数据</param>
        /// <returns>命令结果</returns>
        public override CommandResponse ParseResponse(byte[] response)
        {
            // An empty reply is an error.
            if (response.Length < 1)
                return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            // The reply needs at least 10 bytes: the header, the status byte at 4, a lock-status
            // byte, then 4 data bytes.
            if (response.Length < 10)
                return CommandResponse.Error(ErrorCode.UnknownError, "Response too short");

            // 解析响应数据
            bool isLocked = (response[5] & 0x01) != 0;
            // Bit 0 of byte 5 gives the lock state; bytes 6 to 9 are the block data.
            var blockData = new byte[4];
            // The data is copied and then reversed, so reply bytes 01 02 03 04 become 04 03 02 01.
            Array.Copy(response, 6, blockData, 0, 4);
            
            // 数据需要反向（LSB在前）
            Array.Reverse(blockData);
            
            // BlockNumber is always 0 here; the caller knows which block it asked for.
            var block = new MemoryBlock
            {
                BlockNumber = 0,
                Data = blockData,
                IsLocked = isLocked
            };

            // The result is packed as 5 bytes, a lock byte followed by the 4 data bytes.
            return CommandResponse.Success(ObjectToBytes(block));
        }

        /// <summary>
        /// Byte 0 is 0x01 if the block is locked and 0x00 if not; bytes 1 to 4 are the data. This
        /// assumes Data is 4 bytes long.
        /// </summary>
        private static byte[] ObjectToBytes(MemoryBlock block)
        {
            var result = new byte[5];
            result[0] = block.IsLocked ? (byte)0x01 : (byte)0x00;
            block.Data.CopyTo(result, 1);
            return result;
        }
    }
}
