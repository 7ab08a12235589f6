using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /**
     * 无动态时长可调, (0:off 1:on)
     * 时长下限暂定的范围├ [30 分钟, 3 小时]
     * 时长上限暂定的范围├ [3 小时, 12 小时]
     * 默认初始值(1,6小时,12小时)
     */
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DCEmergencyResponse
    {
        /// <summary>
        /// ByValArray inlines exactly SizeConst bytes, which keeps the following offsets fixed;
        /// arrays assigned here must hold at least that many bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte Version; // 6
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved2; // 7

        /* 紧急模式锁定(0:unlock 1: lock)未用到 */
        public byte DCLightLevelLocked; // 10
        public byte DALIParameterLocked; // 11

        /// <summary>
        /// Same on/off convention as the other flags: 0 is off, 1 is on.
        /// </summary>
        public byte Enable; // 12

        /* Set lamp on values CMD(0:off 1:on)未用到 */
        public byte SetLampOnValuesCmd; // 13
        /* Lamp on time(Time, hour)未用到 */
        public byte SetLampOnTime0; // 14
        public byte SetLampOnTime1; // 15
        public byte SetLampOnTime2;  // 16
        public byte SetLampOnTime3;  // 17
        public byte Reserve3; // 18
        public byte Reserve4; // 19
        public byte Reserve5; // 20

        /* Set driver lifetime values CMD(0:off 1:on)未用到 */
        public byte SetDriverLifetimeValuesCmd; // 21
        /* Driver lifetime(Time, hour)未用到 */ 
        public byte SetDriverLifetime0; // 22
        public byte SetDriverLifetime1; // 23
        public byte SetDriverLifetime2; // 24
        public byte SetDriverLifetime3; // 25
        /* Emergency Level(%) */
        public byte EmergencyLevel; // 26
        /* Emergency Color Temperature(k) & (k/2)负数时为color2 */
        public byte EmergencyColorTemp; // 27
        /// <summary>
        /// Byte 28; the 30-byte layout ends at Reserve6, offset 29.
        /// </summary>
        public byte EmergencyColorTemp2; // 28
        public byte Reserve6; // 29
    }
}
