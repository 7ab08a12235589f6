/*
 * Abstracts one device link: Ping, an Init returning a major/minor byte pair, and BuildPacket
 * turning a Frame into bytes. Vendor firmware-update steps report their outcome through
 * Action<bool> callbacks, and CheckVendorFwSignalResponse judges a raw reply.
 */
using System;

namespace NORMEMEX.Common.Protocols
{
    /* 通讯接口 */
    public interface IProtocol
    {
        /* 简化的数据帧，一般由协议转换成完整的数据帧 */

        void Ping();

        /* 初始化 */
        (byte major,byte minor) Init();

        void VendorFwUpdateInit(byte major, byte minor, ushort totalBlocks, Action<bool> onComplete);
        void VendorFwUpdateCommit(byte major, byte minor, ushort totalBlocks, byte[] firmwareData, Action<bool> onComplete);
        void VendorFwBlockStart(uint addr, ushort index, ushort blockSize, Action<bool> onAck);
        void VendorFwBlockPush(uint addr, ushort index, ushort blockSize, byte[] blockData, Action<bool> onAck);
        bool CheckVendorFwSignalResponse(byte[] response);

        /* 发送数据 */
        byte[] BuildPacket(Frame frame);
    }
}
