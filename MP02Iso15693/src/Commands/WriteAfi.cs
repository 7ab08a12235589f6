/*
 * Builds the WriteAfi request, whose payload is the single AFI byte, and maps the reply to success
 * or an error code without returning data.
 */
using MP02Iso15693;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// WriteAfi命令实现
    /// </summary>
    internal class WriteAfi : CommandBase
    {
        public const byte CODE = 0x27;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WriteAfi()
        {
            CommandCode = CODE;
        }

        /// <summary>
        /// 构建WriteAfi命令数据包
        /// </summary>
        /// <param name="uid">目标标签UID</param>
        /// <param name="afi">AFI值</param>
        /// <returns>命令数据包</returns>
        public byte[] BuildCommand(byte[] uid, byte afi)
        {
            // The flags are 0x00 when the UID is null or not 8 bytes long, and the UID is still
            // passed to BuildFrame as given.
            byte flags = uid?.Length == 8 ? (byte)CommandFlags.AddressFlag : (byte)0x00;
            // Writing AFI 0x07 sends the payload { 0x07 } after the UID. Every value from 0x00 to
            // 0xFF is accepted without a check.
            var data = new byte[] { afi };
            return BuildFrame(flags, CommandCode, uid, data);
        }

        /// <summary>
        /// 构建WriteAfi命令数据包（重写）
        /// </summary>
        /// <param name="flags">命令标志</param>
        /// <param name="uid">目标标签UID</param>
        /// <param name="param">AFI值</param>
        /// <returns>命令数据包</returns>
        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // param is passed through unchecked, so its length decides the payload length.
            return BuildFrame(flags, CommandCode, uid, param);
        }

        /// <summary>
        /// 解析命令响应
        /// </summary>
        /// <param name="response">响应数据</param>
        /// <returns>命令结果</returns>
        public override CommandResponse ParseResponse(byte[] response)
        {
            // An empty reply is treated as an error.
            if (response.Length < 1)
                return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");

            // 检查是否有错误响应
            if (IsErrorResponse(response))
            {
                return CommandResponse.Error(GetErrorCode(response) ?? ErrorCode.UnknownError);
            }

            return CommandResponse.Success();
        }
    }
}
