/*
 * Builds outgoing action frames and parses received response frames into FramePackage objects,
 * then reduces response packages to a single integer. GetActionCommandFrame packs two to four
 * command bytes, right-aligned, into a ten-byte buffer with a marker byte, a rolling frame index
 * and a repeat option. GetResponseCommandFrame reads the payload type from byte 1 and the frame
 * index from byte 8, and copies out only the data bytes that type carries. The Parse methods map
 * such packages to a data byte from 0 to 255 or to a negative ResponseFrameError code. The static
 * frame counter is shared by all callers and advanced under lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static NORMEMEX.Common.Devices.DALI.DaliFrame;

namespace NORMEMEX.Common.Devices.DALI
{
    public class DaliFrame
    {
        private static DaliFrame instance = null;

        /// <summary>
        /// Holds the last index handed out; it starts at 0 and is changed only inside the lock in
        /// GetActionCommandFrame.
        /// </summary>
        private static int FrameIndex = 0;

        private static readonly object lockObj = new object();

        /// <summary>
        /// One frame in either direction: DataBytes holds only the payload bytes and FullBytes the
        /// whole frame.
        /// </summary>
        public class FramePackage
        {
            public DaliFrame.FramePayloadType PayloadType { get; set; }


            public List<byte> DataBytes { get; set; }
            public List<byte> FullBytes { get; set; }


            /// <summary>
            /// Stays -1 until GetActionCommandFrame or GetResponseCommandFrame assigns it.
            /// </summary>
            public int FrameIndex { get; set; } = -1;

            public string PayloadTypeName { get; set; } = string.Empty;

            /// <summary>
            /// Set to local time when the package object is constructed.
            /// </summary>
            public DateTime Timestamp { get; set; } = DateTime.Now;
        }

        /// <summary>
        /// Action values are the codes written into byte 3 of an action frame: 0x03 for two data
        /// bytes, 0x06 for three and 0x0A for four. Response values are matched against byte 1 of a
        /// received frame. No member has the value 0.
        /// </summary>
        public enum FramePayloadType
        {
            ACTION_BITS_16 = 0x03,
            ACTION_BITS_24_ED = 0x04,
            ACTION_BITS_24_DA24 = 0x06,
            ACTION_BITS_32 = 0x0A,

            RESPONSE_BITS_16 = 0x73,
            RESPONSE_BITS_24_ED = 0x74,
            RESPONSE_BITS_24_DA24 = 0x76,
            RESPONSE_BITS_32 = 0x7A,
            RESPONSE_BITS_ANSWER = 0x72,
            RESPONSE_BITS_NO_ANSWER = 0x71,
            RESPONSE_BITS_FRAME_ERROR = 0x77,
            RESPONSE_BITS_UNKNOWN = 0xFF
        }

        /// <summary>
        /// Byte offsets in the ten-byte action buffer. Data is right-aligned, so its last byte
        /// always sits at offset 7, and offsets 8 and 9 stay zero.
        /// </summary>
        public enum ActionFrameDataByteIndex
        {
            ACTION_FRAME_IDENTIFY_DALI_FRAME_INDEX = (int)0x00,
            ACTION_FRAME_FRAME_INDEX = 0x01,
            ACTION_FRAME_REPEAT_OPTION_INDEX = 0x02,
            ACTION_FRAME_DATA_BITS_NUMBER_INDEX = 0x03,

            ACTION_FRAME_DATA_POSITION_0_INDEX = 0x04,
            ACTION_FRAME_DATA_POSITION_1_INDEX = 0x05,
            ACTION_FRAME_DATA_POSITION_2_INDEX = 0x06,
            ACTION_FRAME_DATA_POSITION_3_INDEX = 0x07
        }

        /// <summary>
        /// Byte offsets in a received response array. Because the frame index sits at offset 8, the
        /// array needs at least nine bytes or GetResponseCommandFrame throws
        /// IndexOutOfRangeException.
        /// </summary>
        public enum ResponseFrameDataByteIndex
        {
            RESPONSE_FRAME_IDENTIFY_DALI_FRAME_INDEX = (int)0x00,
            RESPONSE_FRAME_DATA_BITS_NUMBER_INDEX = 0x01,

            RESPONSE_FRAME_DATA_POSITION_0_INDEX = 0x02,
            RESPONSE_FRAME_DATA_POSITION_1_INDEX = 0x03,
            RESPONSE_FRAME_DATA_POSITION_2_INDEX = 0x04,
            RESPONSE_FRAME_DATA_POSITION_3_AND_ANSWER_INDEX = 0x05,
            RESPONSE_FRAME_TIME_BYTE_0_INDEX = 0x06,
            RESPONSE_FRAME_TIME_BYTE_1_INDEX = 0x07,
            RESPONSE_FRAME_FRAME_INDEX = 0x08
        }

        /// <summary>
        /// These codes are negative so they can never be confused with a returned data byte, which
        /// lies in 0 to 255.
        /// </summary>
        public enum ResponseFrameError
        {
            RESPONSE_ERROR_CODE_UNKNOWN = -1,
            RESPONSE_ERROR_CODE_NO_RESPONSE = -2,
            RESPONSE_ERROR_CODE_FRAME_NO_ANSWER = -3,
            RESPONSE_ERROR_CODE_FRAME_ERROR = -4
        }
        
        /// <summary>
        /// Maps one package to a value. ANSWER yields its first data byte, or -2 if it has no data
        /// bytes; NO_ANSWER gives -3, FRAME_ERROR gives -4, and any other type gives -1. For
        /// example, an ANSWER package with DataBytes {0x2A} returns 42.
        /// </summary>
        public static int ParseResponseWithAnswerFrameToGetValue(FramePackage frame)
        {
            if (frame.PayloadType != FramePayloadType.RESPONSE_BITS_ANSWER 
                && frame.PayloadType != FramePayloadType.RESPONSE_BITS_NO_ANSWER
                && frame.PayloadType != FramePayloadType.RESPONSE_BITS_FRAME_ERROR) 
            {
                return Convert.ToInt32(ResponseFrameError.RESPONSE_ERROR_CODE_UNKNOWN);
            }
            else if (frame.PayloadType == FramePayloadType.RESPONSE_BITS_NO_ANSWER)
            {
                return Convert.ToInt32(ResponseFrameError.RESPONSE_ERROR_CODE_FRAME_NO_ANSWER);
            }
            else if (frame.PayloadType == FramePayloadType.RESPONSE_BITS_ANSWER)
            {
                if (frame.DataBytes != null && frame.DataBytes.Count > 0)
                {
                    return frame.DataBytes[0];
                }
                else
                    return Convert.ToInt32(ResponseFrameError.RESPONSE_ERROR_CODE_NO_RESPONSE);
            }

            // Only FRAME_ERROR can reach this point, since the other two accepted types have
            // already returned.
            return Convert.ToInt32(ResponseFrameError.RESPONSE_ERROR_CODE_FRAME_ERROR);
        }

        /// <summary>
        /// Picks the first package in list order whose type is ANSWER, NO_ANSWER or FRAME_ERROR and
        /// maps it the way the single-frame method does. Packages of other types, such as
        /// RESPONSE_BITS_16, are passed over. With no such package, or an empty list, the result is
        /// -1. For [RESPONSE_BITS_16, ANSWER {0x05}] the result is 5.
        /// </summary>
        public static int ParseResponseWithAnswerFramesToGetValue(List<FramePackage> frames)
        {
            FramePackage frame = frames.Find(x => x.PayloadType == FramePayloadType.RESPONSE_BITS_ANSWER
                || x.PayloadType == FramePayloadType.RESPONSE_BITS_NO_ANSWER 
                || x.PayloadType == FramePayloadType.RESPONSE_BITS_FRAME_ERROR);

            if (frame != null)
            {
                if(frame.PayloadType == FramePayloadType.RESPONSE_BITS_NO_ANSWER)
                {
                    return (int)ResponseFrameError.RESPONSE_ERROR_CODE_FRAME_NO_ANSWER;
                }
                else if (frame.PayloadType == FramePayloadType.RESPONSE_BITS_ANSWER)
                {
                    if (frame.DataBytes == null || frame.DataBytes.Count == 0)
                    {
                        return (int)ResponseFrameError.RESPONSE_ERROR_CODE_NO_RESPONSE;
                    }
                    else
                    {
                        return frame.DataBytes[0];
                    }
                }
                else if (frame.PayloadType == FramePayloadType.RESPONSE_BITS_FRAME_ERROR)
                {
                    return (int)ResponseFrameError.RESPONSE_ERROR_CODE_FRAME_ERROR;
                }
            }

            return (int)ResponseFrameError.RESPONSE_ERROR_CODE_UNKNOWN;
        }

        /// <summary>
        /// Data bytes are taken right-aligned, ending at offset 5. A 16-bit response copies offsets
        /// 4 and 5, a 24-bit one copies 3 to 5, and a 32-bit one copies 2 to 5.
        /// </summary>
        public static FramePackage GetResponseCommandFrame(byte[] respData)
        {
            FramePackage frame = new FramePackage();
            frame.FrameIndex = respData[(int)ResponseFrameDataByteIndex.RESPONSE_FRAME_FRAME_INDEX];
            // Offset 1 is the same position named RESPONSE_FRAME_DATA_BITS_NUMBER_INDEX.
            byte rawPayloadType = respData[1];
            if (rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_16)
            {
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_16;
                frame.DataBytes = new List<byte>(new byte[]{respData[4], respData[5]});
            }
            else if (rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_24_DA24)
            {
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_24_DA24;
                frame.DataBytes = new List<byte>(new byte[]{ respData[3], respData[4], respData[5] });
            }
            else if (rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_32)
            {
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_32;
                frame.DataBytes = new List<byte>(new byte[] { respData[2], respData[3], respData[4], respData[5] });
            }
            else if (rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_ANSWER)
            {
                // Response with data grams
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_ANSWER;
                // An answer carries one byte, at offset 5, the position it shares with data byte
                // 3.
                frame.DataBytes = new List<byte>(new byte[] { respData[5] });
            }
            else if (rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_NO_ANSWER)
            {
                //Response Clear  with no data grams
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_NO_ANSWER;
                // Types without data get an empty, non-null list, so Print and the Parse methods
                // can read Count without a null check.
                frame.DataBytes = new List<byte>();
            }
            else if(rawPayloadType == (byte)FramePayloadType.RESPONSE_BITS_FRAME_ERROR)
            {
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_FRAME_ERROR;
                frame.DataBytes = new List<byte>();
            }
            else
            {
                frame.PayloadType = FramePayloadType.RESPONSE_BITS_UNKNOWN;
                frame.DataBytes = new List<byte>();
            }

            // FullBytes keeps a copy of the whole received array, including the bytes not
            // extracted above.
            frame.FullBytes = new List<byte>(respData);
            return frame;
        }

        /// <summary>
        /// Builds a ten-byte action frame from two, three or four command bytes. For cmdData {0xFE,
        /// 0x80} with frame index 2, the buffer is [0x12, 0x02, opts, 0x03, 0x00, 0x00, 0xFE, 0x80,
        /// 0x00, 0x00] and the type is ACTION_BITS_16.
        /// </summary>
        public static FramePackage GetActionCommandFrame(DaliCommand.CommandRepeatOptions opts, byte[] cmdData)
        {
            FramePackage frame = new FramePackage();

            byte[] selfFrameBuff = new byte[10];
            Array.Fill(selfFrameBuff, (byte)0);

            lock (lockObj)
            {
                FrameIndex++;
                // Keeps the index in 1 to 255 so it fits the single byte written below. Starting
                // from 0, the first frame gets 2 and the next gets 4. From 254 the increment gives
                // 255, which wraps to 1.
                FrameIndex = (FrameIndex % 0xFF) + 1;
                frame.FrameIndex = FrameIndex;
            }

            selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_IDENTIFY_DALI_FRAME_INDEX] = 0x12;
            selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_FRAME_INDEX] = Convert.ToByte(FrameIndex);

            // Convert.ToByte throws OverflowException if the option's underlying value lies
            // outside 0 to 255.
            selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_REPEAT_OPTION_INDEX] = Convert.ToByte(opts);

            // Any other length leaves bytes 3 to 7 zero and PayloadType at its default value 0,
            // which names no member; DataBytes still receives the input.
            if(cmdData.Length == 2)
            {
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_BITS_NUMBER_INDEX] = 0x03; 
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_2_INDEX] = cmdData[0];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_3_INDEX] = cmdData[1];

                frame.PayloadType = FramePayloadType.ACTION_BITS_16;
            }
            else if(cmdData.Length == 3)
            {
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_BITS_NUMBER_INDEX] = 0x06;

                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_1_INDEX] = cmdData[0];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_2_INDEX] = cmdData[1];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_3_INDEX] = cmdData[2];

                frame.PayloadType = FramePayloadType.ACTION_BITS_24_DA24;
            }
            else if(cmdData.Length == 4)
            {
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_BITS_NUMBER_INDEX] = 0x0A;

                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_0_INDEX] = cmdData[0];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_1_INDEX] = cmdData[1];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_2_INDEX] = cmdData[2];
                selfFrameBuff[(int)ActionFrameDataByteIndex.ACTION_FRAME_DATA_POSITION_3_INDEX] = cmdData[3];

                frame.PayloadType = FramePayloadType.ACTION_BITS_32;
            }

            // DataBytes keeps a copy of the unpadded command bytes, and FullBytes the whole padded
            // buffer.
            frame.DataBytes = new List<byte>(cmdData);
            frame.FullBytes = new List<byte>(selfFrameBuff);
            return frame;
        }

        /// <summary>
        /// Writes each package's type, frame index, at most the first ten FullBytes and all
        /// DataBytes in hex to the console, then resets the colour. Both byte lists must be
        /// non-null, which holds for packages built by the two methods above.
        /// </summary>
        public static void Print(List<FramePackage> dataFrames)
        {
            Console.WriteLine();
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("************************* Begin Print Frame(s) ************************* ");
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("Count ===> {0} Frames", dataFrames.Count);


            dataFrames.ForEach(b =>
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine(b.PayloadType);
                Console.ResetColor();
                Console.ForegroundColor = ConsoleColor.DarkYellow;
                Console.Write("Frame Index({0}) ==> [", b.FrameIndex);
                // Response arrays longer than ten bytes are shown truncated here.
                b.FullBytes.Take(10).ToList().ForEach(a =>
                {
                    Console.Write("0x{0:X2} ", a);
                });
                Console.Write("]");
                Console.WriteLine();
                Console.Write("Data Bytes:".PadLeft(32));
                Console.Write("[");
                b.DataBytes.ToList().ForEach(d =>
                {
                    Console.Write("0x{0:X2} ", d);
                });
                Console.Write("]");
                Console.WriteLine();
            });
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("************************* End Print Frame(s) ************************* ");
            Console.ResetColor();
            Console.WriteLine();
        }
    }
}
