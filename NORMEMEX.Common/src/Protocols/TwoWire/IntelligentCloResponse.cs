/*
 * Maps a 22-byte reply: six reserved bytes, Enable at 6, seven Temperature/LifeTime pairs, and
 * Difference at 21, the last byte.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IntelligentCloResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;
        public byte Enable; // 6
        
        /// <summary>
        /// Pair n starts at 5 + 2n: Temperature1 is at 7 and LifeTime1 at 8, while Temperature7 is
        /// at 19 and LifeTime7 at 20.
        /// </summary>
        public byte Temperature1; // 7
        public byte LifeTime1; // 8

        public byte Temperature2; // 9
        
        public byte LifeTime2; // 10
        
        public byte Temperature3; // 11
        
        public byte LifeTime3; // 12
        
        public byte Temperature4; // 13
        
        public byte LifeTime4; // 14
        
        public byte Temperature5; // 15
        
        public byte LifeTime5; // 16
        
        public byte Temperature6; // 17

        public byte LifeTime6; // 18
        
        public byte Temperature7; // 19
        public byte LifeTime7; // 20
        
        public byte Difference; // 21

    }
}
