/*
 * Wraps reader hardware access behind static methods that send each call either to the native
 * libreader.dll through P/Invoke or, when IsMp02 is set, to a shared MP02Sdk instance. A caller
 * gets a reader handle from Init, connects it, finds tags with ScanTags or GetTag, and then reads,
 * writes, quiets or authenticates a tag by passing the reader and tag handles along. The native
 * path relies on those handles. The MP02 path ignores them and works on the UID held in the static
 * _tagId field, which ScanTags or GetTag must fill first. On the MP02 path, authentication and
 * password operations are built as raw transparent command frames whose layout depends on one byte
 * of that UID.
 */
using System.Runtime.InteropServices;
using System.Text;
using MP02Iso15693;
using MP02Iso15693.Models;
using System.Text.Json;
using NORMEMEX.Common.Protocols.TwoWire;
using TwoWireProtocol = NORMEMEX.Common.Protocols.TwoWire.NFCProtocol;
using static System.Collections.Specialized.BitVector32;

namespace NORMEMEX.Common.Reader
{
    /// <summary>
    /// Every field and method is static, so all callers in the process share one mode flag, one SDK
    /// instance and one remembered tag UID.
    /// </summary>
    public class NativeReader
    {
        /// <summary>
        /// Native return codes are cast straight to this enum. A code outside the named values
        /// still casts and gives an unnamed enum value rather than an exception.
        /// </summary>
        public enum StatusCode
        {
            OK               = 0,
            ERROR            = 1,
            ERROR1 = 11,
            ERROR2 = 12,
            ERROR3 = 13,
        }

        /// <summary>
        /// Init passes the numeric value to the native init call, so these numbers must not change.
        /// </summary>
        public enum HwPortType
        {
            USB_PORT      = 0,
            TCP_PORT      = 1,
            COM_PORT      = 2,
        }

        /// <summary>
        /// Connect casts the native connect result to this type, so the numbers must match what the
        /// library returns.
        /// </summary>
        public enum ConnectStatusCode
        {
            CONNECTED     = 0,
            CONNECTING    = 1,
            DISCONNECTED  = 2
        }

        public delegate void DeviceChangeCallback(nint devicePath, int eventCode);

        public enum EventCode
        {
            DEVICE_ARRIVAL = 1,
            DEVICE_REMOVAL = 2
        }

        /// <summary>
        /// Envelope that NFCDeviceInfoHandler.ParseInfo parses from the device-list JSON;
        /// GetDeviceList reads count to decide whether data holds an array worth parsing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DeviceInfoJsonType
        {
            public string data {get; set;}
            public int error {get; set;}
            public int count {get; set;}   
        }

        /// <summary>
        /// Element type of GetDeviceList, produced by NFCDeviceInfoHandler.ParseInfoArray from the
        /// envelope's data string rather than marshaled by any extern shown here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DeviceInfoType
        {
            public uint DeviceID {get; set;}
            public string DeviceName {get; set;} 
            public string FamilyName {get; set;}
            public int IsPresent {get; set;} 
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct TagSystemInfo
        {
            public string TagUID { get; set; }
            public int DSFID { get; set; }
            public int AFI { get; set; }
            public int BLOCKSIZE { get; set; }
            public int BLOCKCOUNT { get; set; }
            public int ICREF { get; set; }
        }

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int is_connected(nint pReader);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void disconnect(nint pReader);

        /// <summary>
        /// The caller owns the output buffer; GetDeviceList gives it a capacity of 2048 characters.
        /// </summary>
        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int get_device_list(StringBuilder listInfo);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nint get_version();

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void register_device_events(DeviceChangeCallback cb);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void unregister_device_events();

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void destroy(nint pReader);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nint init(int type);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int connect(nint pReader, uint deviceId);

        /// <summary>
        /// The library writes the tag count into count and fills tags, which ScanTags splits on
        /// ';'.
        /// </summary>
        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int scan_tags(nint pReader, ref int count, StringBuilder tags);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nint get_tag(nint pReader, string tagId);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int stay_quiet(nint pReader, nint pTag);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int get_system_info(nint pReader, nint pTag, StringBuilder info);
        
        /// <summary>
        /// outDataLen receives the number of bytes actually placed in outData, and
        /// ReadMultipleBlocks uses it to trim its buffer.
        /// </summary>
        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int read_multiple_blocks(nint pReader, nint pTag,
            int startAddr, int blockCount, [MarshalAs(UnmanagedType.LPArray)]byte[] outData, ref int outDataLen);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int write_multiple_blocks(nint pReader, nint pTag,
            int startAddr, int blockCount, [MarshalAs(UnmanagedType.LPArray)]byte[] writeData, int writeDataLen);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_auth0(nint pReader, nint pTag);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int password_auth(nint pReader, nint pTag);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_password(nint pReader, nint pTag);

        [DllImport("libreader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void bee(nint pReader);

        /// <summary>
        /// A single SDK object shared by every MP02 branch, including the inventory calls that
        /// refresh _tagId.
        /// </summary>
        private static MP02Sdk sdk = new MP02Sdk();
        /// <summary>
        /// Switches every wrapper below between the MP02Sdk path and the native library. Set it
        /// before scanning, because _tagId is only filled on the MP02 path.
        /// </summary>
        public static bool IsMp02 = false;

        /// <summary>
        /// Forwards the flag unchanged to the shared SDK instance; nothing here changes the native
        /// path.
        /// </summary>
        public static void SetMp02TopOrFront(byte flag)
        {
            sdk.SetTopOrFront(flag);
        }

        public static bool IsConnected(nint pReader)
        {
            // On MP02 the connection flag is read only after a fresh inventory, so each check also
            // polls for tags. The native path treats a zero return as connected.
            if(IsMp02)
            {
                sdk.Inventory();
                bool tmpIsConnected = sdk.IsConnected;
                return tmpIsConnected;
            }
            else
                return is_connected(pReader) == 0;
        }

        public static void Disconnect(nint pReader)
        {
            // Always calls the native library, whatever IsMp02 is set to.
            disconnect(pReader);
        }

        public static List<DeviceInfoType> GetDeviceList()
        {
            // The native call writes JSON into this buffer. The envelope is parsed first and the
            // inner array only when count is positive, so a non-OK status and a zero count both
            // yield an empty list.
            StringBuilder listInfo = new StringBuilder(2048);
            StatusCode result = (StatusCode)get_device_list(listInfo);
            List<DeviceInfoType> vOutputList = new List<DeviceInfoType>();
            if(result == StatusCode.OK)
            {
                DeviceInfoJsonType vDeviceInfoData = NFCDeviceInfoHandler.ParseInfo(listInfo.ToString());
                if(vDeviceInfoData.count > 0)
                {
                    DeviceInfoType[] vResult = NFCDeviceInfoHandler.ParseInfoArray(vDeviceInfoData.data);
                    vOutputList.AddRange(vResult);
                }
            }
            return vOutputList;
        }

        public static string GetVersion()
        {
            // PtrToStringAnsi returns null for a null pointer, so a missing version string becomes
            // the fixed fallback text instead of null.
            string? returnStr = Marshal.PtrToStringAnsi(get_version());
            return returnStr ?? "version-null";
        }

        public static void RegisterDeviceEvents(DeviceChangeCallback cb)
        {
            // The delegate is marshaled to a native function pointer. The caller must keep a
            // reference to cb until UnregisterDeviceEvents, or the garbage collector may reclaim
            // it while the library can still call it.
            register_device_events(cb);
        }

        public static void UnregisterDeviceEvents()
        {
            unregister_device_events();
        }

        public static void Destroy(nint pReader)
        {
            destroy(pReader);
        }

        public static nint Init(HwPortType type)
        {
            // The returned handle is the pReader value that the other wrappers take.
            return init((int)type);
        }

        public static ConnectStatusCode Connect(nint pReader, uint deviceId)
        {
            // The native int is cast unchecked, so a code outside the three named states comes
            // back as an unnamed ConnectStatusCode.
            return  (ConnectStatusCode)connect(pReader, deviceId);
        }

        public static List<string> ScanTags(nint pReader)
        {
            if(IsMp02)
            {
                // Only the first inventoried tag is reported. Its UID bytes are reversed and
                // written as two uppercase hex digits each, so bytes 01 02 0A become "0A0201". The
                // bytes are kept unreversed in _tagId for later MP02 calls.
                var tagInfoList = sdk.Inventory();
                if(tagInfoList != null && tagInfoList.Length != 0)
                {
                    List<string> resultList = new List<string>();
                    var tagUid = string.Concat(tagInfoList[0].UID.Reverse().Select(b => b.ToString("X2")));
                    resultList.Add(tagUid);
                    _tagId = tagInfoList[0].UID;
                    return resultList;
                }
                else
                {
                    // When no tag is found, _tagId keeps the UID from the last successful scan.
                    return new List<string>();
                }
            }
            else
            {
                StringBuilder tagInfo = new StringBuilder(2048);
                int dataCount = 0;
                List<string>  resultList = new List<string>();
                // The list is built from the buffer whenever dataCount is positive, one entry per
                // ';'-separated piece; otherwise it stays empty.
                StatusCode result = (StatusCode)scan_tags(pReader, ref dataCount, tagInfo);
                if (dataCount > 0)
                    resultList = tagInfo.ToString().Split(";").ToList();
                return resultList;
            }
        }

        public static nint GetTag(nint pReader, string tagId)
        {
            // On MP02 the tagId argument is ignored. The first inventoried tag replaces _tagId,
            // and 255 is returned whether or not a tag was found, since the MP02 branches of the
            // other methods never read pTag.
            if(IsMp02)
            {
                var tagInfoList = sdk.Inventory();
                if(tagInfoList != null && tagInfoList.Length != 0)
                {
                    List<string> resultList = new List<string>();
                    resultList.Add(tagInfoList[0].UID.ToString());
                    _tagId = tagInfoList[0].UID;
                }
                return 255;
            }
            else
            {
                nint returnTag = get_tag(pReader, tagId);
                return returnTag;
            }
        }

        public static StatusCode StayQuiet(nint pReader, nint pTag)
        {
            if(IsMp02)
            {
                // An empty _tagId means no tag has been scanned on the MP02 path yet, so nothing
                // is sent to the tag.
                if(_tagId != null && _tagId.Length > 0)
                {
                    return sdk.StayQuiet(_tagId) ? StatusCode.OK : StatusCode.ERROR;
                }
                else
                {
                    return StatusCode.ERROR;
                }
            }
            else
                return (StatusCode)stay_quiet(pReader, pTag);
        }

        public static TagSystemInfo GetSystemInfo(nint pReader, nint pTag)
        {
            TagSystemInfo info = new TagSystemInfo();
            return info;
        }

        public static byte[] ReadMultipleBlocks(nint pReader, nint pTag, int startAddr, int blockCount)
        {
            if(IsMp02)
            {
                if(_tagId != null && _tagId.Length > 0)
                {
                    // startAddr is a byte offset turned into a block number by dividing by 4, and
                    // the SDK result is cut to at most blockCount * 4 bytes. For example,
                    // startAddr 8 with blockCount 2 starts at block 2 and returns up to 8 bytes.
                    // Convert.ToByte throws OverflowException when blockCount is negative or above
                    // 255.
                    byte blockAddress = ConverToBlockAddress(startAddr);
                    IMemoryBlock blockData = sdk.ReadMultipleBlocks(_tagId, blockAddress, Convert.ToByte(blockCount), true);
                    return blockData.Data.Take(blockCount * 4).ToArray();
                }
                else
                {
                    return Array.Empty<byte>();
                }
            }
            else
            {
                // The library fills this fixed 2048-byte buffer and reports the length in
                // dataCount. Only that prefix is returned, so a read that leaves dataCount at 0
                // yields an empty array.
                byte[] blockData = new byte[2048];
                int dataCount = 0;
                read_multiple_blocks(pReader, pTag, startAddr, blockCount, blockData, ref dataCount);
                return blockData.Take(dataCount).ToArray();
            }
        }

        public static StatusCode WriteMultipleBlocks(nint pReader, nint pTag, int startAddr, int blockCount, byte[] writeData)
        {
            // PasswordAuth runs on both paths before the write is attempted.
            StatusCode authRes = PasswordAuth(pReader, pTag);
            if(IsMp02)
            {
                List<string> writeBlockList = new List<string>();
                // Uses the same offset-to-block conversion as ReadMultipleBlocks, so startAddr 12
                // writes from block 3. A blockCount above 255 throws OverflowException.
                byte blockAddress = ConverToBlockAddress(startAddr);
                return sdk.WriteMultipleBlocks(_tagId, Convert.ToByte(blockAddress), Convert.ToByte(blockCount), writeData) ? StatusCode.OK : StatusCode.ERROR;
            }
            else
            {
                // The native path waits 10 ms between authentication and the write, and passes the
                // full writeData length as the data size.
                Thread.Sleep(10);
                return (StatusCode)write_multiple_blocks(pReader, pTag, startAddr, blockCount, writeData, writeData.Length);
            }
        }

        public static StatusCode SetAuth0(nint pReader, nint pTag)
        {
            if(IsMp02)
            {
                if(_tagId != null && _tagId.Length > 0)
                {
                    // The byte second from the end of the stored UID selects the frame layout, so
                    // the UID needs at least two bytes. A value that matches neither branch falls
                    // through to the native set_auth0 call with the given handles.
                    byte tagPre = _tagId[_tagId.Length - 2];
                    if(tagPre == 0x02)
                    {
                        // For the 0x02 layout the password check must succeed first; if it fails,
                        // nothing else is sent.
                        if(!VerifySTChipPassword())
                        {
                            return StatusCode.ERROR;
                        }
                        // Each frame is the flag, the command, the same selecting byte again, the
                        // UID in inventory order, and then the command's payload.
                        // TransparentCommand reports success as a bool.
                        List<byte> writeBytes = new List<byte>();
                        writeBytes.Add(0x22);//flag
                        writeBytes.Add(0xA1);//cmd
                        writeBytes.Add(0x02);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0x04);
                        writeBytes.Add(0x05);
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        if(resultFlag)
                            return StatusCode.OK;
                        else
                            return StatusCode.ERROR;
                    }
                    else if(tagPre == 0x1D)
                    {
                        // The 0x1D layout is sent without a prior password check.
                        List<byte> writeBytes = new List<byte>();
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xB1);
                        writeBytes.Add(0x1D);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0xD4);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        if(resultFlag)
                            return StatusCode.OK;
                        else
                            return StatusCode.ERROR;
                    }
                }
                else
                {
                    return StatusCode.ERROR;
                }
            }

            return (StatusCode)set_auth0(pReader, pTag);;
        }

        /// <summary>
        /// Sends one transparent command in the 0x02 layout with a fixed payload after the UID and
        /// returns whether the SDK reported success. It reads _tagId directly, so callers must
        /// already have checked that it is not empty.
        /// </summary>
        private static bool VerifySTChipPassword()
        {
            List<byte> writeBytes = new List<byte>();
            writeBytes.Add(0x22);
            writeBytes.Add(0xB3);
            writeBytes.Add(0x02);
            writeBytes.AddRange(_tagId);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            writeBytes.Add(0x00);
            var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
            if(resultFlag)
                return true;
            return resultFlag;
        }

        public static StatusCode PasswordAuth(nint pReader, nint pTag)
        {
            if(IsMp02)
            {
                if(_tagId != null && _tagId.Length > 0)
                {
                    // Uses the same selecting byte as SetAuth0. Each branch sends one transparent
                    // command and maps its bool result to OK or ERROR. The two layouts differ in
                    // command byte and payload length.
                    byte tagPre = _tagId[_tagId.Length - 2];
                    if(tagPre == 0x1D)
                    {
                        List<byte> writeBytes = new List<byte>();
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xC6);
                        writeBytes.Add(0x1D);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0xAA);
                        writeBytes.Add(0x11);
                        writeBytes.Add(0xBB);
                        writeBytes.Add(0x22);
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        return resultFlag ? StatusCode.OK : StatusCode.ERROR;
                    }
                    else if(tagPre == 0x02)
                    {
                        List<byte> writeBytes = new List<byte>();
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xB3);
                        writeBytes.Add(0x02);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0x01);
                        writeBytes.Add(0xAA);
                        writeBytes.Add(0x11);
                        writeBytes.Add(0xBB);
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xCC);
                        writeBytes.Add(0x33);
                        writeBytes.Add(0xDD);
                        writeBytes.Add(0x44);
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        return resultFlag ? StatusCode.OK : StatusCode.ERROR;
                    }
                }
                else
                {
                    return StatusCode.ERROR;
                }
                // This is reached only for unrecognized chip bytes, which send nothing and
                // return ERROR.
                return StatusCode.ERROR;
            }
            else
                return (StatusCode)password_auth(pReader, pTag);
        }

        public static StatusCode SetPassword(nint pReader, nint pTag)
        {
            if(IsMp02)
            {
                if(_tagId != null && _tagId.Length > 0)
                {
                    // Selects the layout by the byte second from the end of the UID, as in
                    // SetAuth0. An unmatched byte falls through to the native set_password call.
                    byte tagPre = _tagId[_tagId.Length - 2];
                    if(tagPre == 0x02)
                    {
                        // Send：22 B3 02 UID 01 + 00 00 00 00 00 00 00 00 (8 0x00)
                        // Return：00
                        List<byte> writeBytes = new List<byte>();
                        // The 0x02 layout needs two commands in order. The first uses the same
                        // command byte as VerifySTChipPassword. The second is sent only after the
                        // first succeeds, and its result decides the return value.
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xB3);
                        writeBytes.Add(0x02);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0x01);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        writeBytes.Add(0x00);
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        if(resultFlag)
                        {
                            // The same list is reused for the second frame, so it must be emptied
                            // before it is rebuilt.
                            writeBytes.Clear();
                            // Send：22 B1 02 UID（LSB） 01 AA 11 BB 22 CC 33 DD 44
                            // Return：00
                            writeBytes.Add(0x22);
                            writeBytes.Add(0xB1);
                            writeBytes.Add(0x02);
                            writeBytes.AddRange(_tagId);
                            writeBytes.Add(0x01);
                            writeBytes.Add(0xAA);
                            writeBytes.Add(0x11);
                            writeBytes.Add(0xBB);
                            writeBytes.Add(0x22);
                            writeBytes.Add(0xCC);
                            writeBytes.Add(0x33);
                            writeBytes.Add(0xDD);
                            writeBytes.Add(0x44);
                            resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                            if(resultFlag)
                            {
                                return StatusCode.OK;
                            }
                            return StatusCode.ERROR;
                        }
                        return  StatusCode.OK;  
                    }
                    else if(tagPre == 0x1D)
                    {
                        // The 0x1D layout needs a single command, and its result maps directly to
                        // OK or ERROR.
                        List<byte> writeBytes = new List<byte>();
                        writeBytes.Add(0x22);
                        writeBytes.Add(0xB1);
                        writeBytes.Add(0x1D);
                        writeBytes.AddRange(_tagId);
                        writeBytes.Add(0xE5);//password addr
                        writeBytes.Add(0xAA);//passwd
                        writeBytes.Add(0x11);
                        writeBytes.Add(0xBB);
                        writeBytes.Add(0x22);// passwd
                        var resultFlag = sdk.TransparentCommand(writeBytes.ToArray());
                        if(resultFlag)
                            return StatusCode.OK;
                        else
                            return StatusCode.ERROR;
                    }
                }
                else
                {
                    return StatusCode.ERROR;
                }
            }
            return (StatusCode)set_password(pReader, pTag);
        }

        public static void Bee(nint pReader)
        {
            if(IsMp02)
            {
                // On MP02 the beep goes through the TwoWire protocol singleton rather than the SDK
                // instance, and pReader is ignored.
                TwoWireProtocol.Instance.Bee();
            }
            else
            {
                bee(pReader);
            }
        }

        /// <summary>
        /// Turns a byte offset into a block number by dividing by 4 and round-tripping through a
        /// two-digit hex string; 40 becomes "0A" and then 10. Offsets from 0 to 1023 map to 0
        /// through 255, with remainders dropped, so 6 maps to block 1. From 1024 upward the string
        /// has three or more digits and Convert.ToByte throws OverflowException, as it does for
        /// offsets below -3.
        /// </summary>
        private static byte ConverToBlockAddress(int intValue)
        {
            string radix16 = (intValue / 4).ToString("X2");
            byte b = Convert.ToByte(radix16,16);
            return b;
        }

        #region Mp02
        /// <summary>
        /// UID of the last tag found by ScanTags or GetTag on the MP02 path, in the byte order the
        /// SDK returned. It starts empty, and every MP02 tag operation reads it instead of pTag.
        /// </summary>
        private static byte[] _tagId = Array.Empty<byte>();
        #endregion
    }
}
