/*
 * Builds framed read and write requests for a device's numbered parameters and sends them through
 * HIDDeviceHandler.Instance. Each public operation fills a Frame with the two-wire interface type,
 * a flag byte, op code 0x42 for reads or 0x43 for writes, a one-byte parameter id and, for writes,
 * a payload. It then hands the Frame to BuildPacket, which adds start bytes, frame type, length
 * and a CRC16. Reads decode the reply with BytesHandler.BytesToStruct into a response struct,
 * while writes pack struct fields into bytes in a fixed order and return only SendData's boolean.
 * The class keeps no per-instance state, so Instance and any separately constructed object behave
 * alike.
 */
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Utils;
using System.Text;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Some parameter ids are shared by several methods: 0x21 by ReadDcEmergency, WriteDcEmergency,
    /// ReadLampOnTime and WriteLampOnTime, and 0x2F by the DALI setting and the 0-10 V methods.
    /// These methods differ only in the struct they decode or the byte layout they send.
    /// </summary>
    public class NFCProtocol
    {
        #region Singleton Pattern
        private static NFCProtocol? _instance;
        /// <summary>
        /// Created on first access through ??=, after which every access returns the same object.
        /// </summary>
        public static NFCProtocol Instance => _instance ??= new NFCProtocol();
        #endregion

        #region Constructor 
        /// <summary>
        /// Public, so callers may create their own instances; with no instance fields, these behave
        /// exactly like the shared one.
        /// </summary>
        public NFCProtocol() { }
        #endregion

        #region protocoll communication methods

        /// <summary>
        /// Reads parameter 0x32. The result starts as a default struct and is replaced only inside
        /// the callback, so the method returns whatever result holds when SendData returns. That is
        /// the decoded reply if the callback has run by then, otherwise the default struct.
        /// </summary>
        public FailureCountResponse ReadFailureCount()
        {
            Frame frame = new()
            {
                InterfaceType =  HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x32],
                Data = null
            };
            // With a one-byte parameter and no data, the frame length is 3 and the packet is nine
            // bytes: AA 55 02 03 00 42 32 followed by two CRC bytes.
            var packet = BuildPacket(frame);
            var result = new FailureCountResponse();
            HIDDeviceHandler.Instance.SendData(packet, (response) => { 
                result = BytesHandler.BytesToStruct<FailureCountResponse>(response);
            });
            return result;
        }

        /// <summary>
        /// Reads parameter 0x01 and returns the decoded IdentificationResponse; as in
        /// ReadFailureCount, SendData's boolean is not checked.
        /// </summary>
        public IdentificationResponse ReadIdentification()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x01],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new IdentificationResponse();
            HIDDeviceHandler.Instance.SendData(packet, (response) => { 
                result = BytesHandler.BytesToStruct<IdentificationResponse>(response);
            });
            return result;
        }


        /// <summary>
        /// Reads parameter 0x07 and returns the decoded struct together with a flag. The flag
        /// becomes false only when the callback receives an empty response. If the callback never
        /// runs, the flag stays true, and the send result held in success does not affect it.
        /// </summary>
        public (CapabilitiesOptions, bool) ReadCapabilitiesOptions()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x07],
                Data = null
            };

            var packet = BuildPacket(frame);
            var co = new CapabilitiesOptions();
            var isRightResponse = true;
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                // Decoding happens before the length check, so an empty response is still passed
                // to BytesToStruct.
                co = BytesHandler.BytesToStruct<CapabilitiesOptions>(response);
                if (response.Length==0)
                {
                    isRightResponse = false;
                }
            });
            return (co, isRightResponse);
        }




        /// <summary>
        /// Reads parameter 0x15 as an AocResponse and returns the pair (AocCurrent, AocMaxCurrent)
        /// cast to int.
        /// </summary>
        public (int, int) ReadAocCurrent()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x15],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = (0, 0);
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => 
            {
                AocResponse aocResult = BytesHandler.BytesToStruct<AocResponse>(response);
                result = ((int)aocResult.AocCurrent, (int)aocResult.AocMaxCurrent);
            });
            // A false send result overrides anything the callback stored, so a failed send always
            // yields (0, 0). A successful send whose callback did not assign also yields (0, 0),
            // from the initial value.
            if (!success)
            {
                return (0, 0);
            }
            return result;
        }

        /// <summary>
        /// Writes a 16-bit value to parameter 0x15 as four data bytes: the value's most significant
        /// byte first, followed by two zero bytes.
        /// </summary>
        public bool WriteAocCurrent(int aocValue)
        {
            // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767. On a
            // little-endian host, 300 (0x012C) gives [2C 01], which Reverse turns into [01 2C], so
            // the data sent is 01 2C 00 00.
            var valueByte = BitConverter.GetBytes(Convert.ToInt16(aocValue));
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x15],
                Data = valueByte.Reverse().Concat(new byte[2]).ToArray()
            };
            var packet = BuildPacket(frame);
            // The reply is ignored and only SendData's boolean reaches the caller; every write
            // method below uses the same empty callback and the same 200 and true arguments.
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }


        /// <summary>
        /// Reads parameter 0x05 but decodes it as an LEDResponse, returning Maximum first and
        /// Minimum second. SendData's boolean is not checked, so only the initial (0, 0) covers a
        /// reply that never arrives.
        /// </summary>
        public (int, int) ReadMaxMinAoc()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x05],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = (0, 0);
            HIDDeviceHandler.Instance.SendData(packet, (response) => {
                LEDResponse aocResult = BytesHandler.BytesToStruct<LEDResponse>(response);
                result = ((int)aocResult.Maximum, (int)aocResult.Minimum);
            });
            return result;
        }


        /// <summary>
        /// Reads parameter 0x17, the same id that WriteCloData writes.
        /// </summary>
        public CloResponse ReadCloData()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x17],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new CloResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var cloResult = BytesHandler.BytesToStruct<CloResponse>(response);
                result = cloResult;
            });
            return result;
        }


        /// <summary>
        /// Serializes the settings as 40 bytes: Version, six reserved bytes and Enable, then
        /// sixteen Time/Percentage pairs in index order 0 to 15, each time directly before its
        /// percentage. With flag, op code and parameter the frame length is 2 + 1 + 40 = 43.
        /// </summary>
        public bool WriteCloData(CloResponse setting)
        {
            // Reserved fields are sent with whatever values setting holds; they are not zeroed
            // here.
            var bytes = new byte[] {
                setting.Version, 
                setting.Reserved7, 
                setting.Reserved8, 
                setting.Reserved9, 
                setting.Reserved10, 
                setting.Reserved11, 
                setting.Reserved12, 
                setting.Enable,
                setting.Time0, 
                setting.Percentage0,
                setting.Time1,
                setting.Percentage1,
                setting.Time2,
                setting.Percentage2,
                setting.Time3,
                setting.Percentage3,
                setting.Time4,
                setting.Percentage4,
                setting.Time5,
                setting.Percentage5,
                setting.Time6,
                setting.Percentage6,
                setting.Time7,
                setting.Percentage7,
                setting.Time8,
                setting.Percentage8,
                setting.Time9,
                setting.Percentage9,
                setting.Time10,
                setting.Percentage10,
                setting.Time11,
                setting.Percentage11,
                setting.Time12,
                setting.Percentage12,
                setting.Time13,
                setting.Percentage13,
                setting.Time14,
                setting.Percentage14,
                setting.Time15,
                setting.Percentage15,
            };


            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x17],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }


        /// <summary>
        /// Reads parameter 0x2B, the same id that WriteTunableWhite writes.
        /// </summary>
        public TunableWhiteResponse ReadTunableWhiteData()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x2B],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new TunableWhiteResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var twResult = BytesHandler.BytesToStruct<TunableWhiteResponse>(response);
                result = twResult;
            });
            return result;
        }

        /// <summary>
        /// Sends 13 bytes: six two-byte values, each as its High byte before its Low byte (AOC warm
        /// and cool white, physical warmest and coolest, Tc warmest and coolest), then the single
        /// DT8OperationMode byte. Splitting each value into High and Low is left to whoever fills
        /// the struct.
        /// </summary>
        public bool WriteTunableWhite(TunableWhiteResponse data)
        {
            var bytes = new byte[] { 
                data.AocWarmWhiteHigh,
                data.AocWarmWhiteLow,
                data.AocCoolWhiteHigh,
                data.AocCoolWhiteLow,
                data.PhysicalWarmestHigh,
                data.PhysicalWarmestLow,
                data.PhysicalCoolestHigh,
                data.PhysicalCoolestLow,
                data.TcWarmestHigh,
                data.TcWarmestLow,
                data.TcCoolestHigh,
                data.TcCoolestLow,
                data.DT8OperationMode,
            };
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x2B],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }


        /// <summary>
        /// Reads parameter 0x34, the same id that WriteCorridor writes.
        /// </summary>
        public CorridorResponse ReadCorridor()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x34],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new CorridorResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var corridorResult = BytesHandler.BytesToStruct<CorridorResponse>(response);
                result = corridorResult;
            });
            return result;
        }

        /// <summary>
        /// Sends 16 bytes: Enable, LockIntoCorridorMode and FadeOnTime come first. Then, for levels
        /// 1 to 3, it sends the on level, the run-on time as High then Low, and the fade-down time.
        /// OnLevel4 comes last, on its own.
        /// </summary>
        public bool WriteCorridor(CorridorResponse data)
        {
            var bytes = new byte[] {
                data.Enable,
                data.LockIntoCorridorMode,
                data.FadeOnTime,
                data.OnLevel1,
                data.RunOnTime1High,
                data.RunOnTime1Low,
                data.FadeDownTime1,
                data.OnLevel2,
                data.RunOnTime2High,
                data.RunOnTime2Low,
                data.FadeDownTime2,
                data.OnLevel3,
                data.RunOnTime3High,
                data.RunOnTime3Low,
                data.FadeDownTime3,
                data.OnLevel4,
            };
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x34],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x39, the same id that WriteStartUpTime writes.
        /// </summary>
        public StartUpTimeResponse ReadStartUpTime()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x39],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new StartUpTimeResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var startUpTimeResult = BytesHandler.BytesToStruct<StartUpTimeResponse>(response);
                result = startUpTimeResult;
            });
            return result;
        }

        /// <summary>
        /// Sends the single byte SlowLightTime, so the frame length is 2 + 1 + 1 = 4.
        /// </summary>
        public bool WriteStartUpTime(StartUpTimeResponse data)
        {
            var bytes = new byte[] {
                data.SlowLightTime,
            };
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x39],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x2F and decodes it as a DaliSettingResponse; Read010vData sends an
        /// identical request and decodes the reply as a different struct.
        /// </summary>
        public DaliSettingResponse ReadDaliSetting()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x2F],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DaliSettingResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var daliSetting = BytesHandler.BytesToStruct<DaliSettingResponse>(response);
                result = daliSetting;
            });
            return result;
        }

        /// <summary>
        /// Sends 18 bytes: six leading zeros, then the twelve DALI fields in the order listed, with
        /// each color temperature as High before Low.
        /// </summary>
        public bool WriteDaliSetting(DaliSettingResponse data)
        {
            // The first six positions are always written as zero, whatever the struct holds, so
            // only the fields from DimmingCurve onward carry caller values.
            var bytes = new byte[] {
                0,
                0,
                0,
                0,
                0,
                0,
                data.DimmingCurve,
                data.FadeTimeFadeRate,
                data.Reserve,
                data.Reserve2,
                data.PowerOnLevel,
                data.PowerOnColorTemperatureHigh,
                data.PowerOnColorTemperatureLow,
                data.Reserve3,
                data.SystemFailureLevel,
                data.SystemFailureColorTemperatureHigh,
                data.SystemFailureColorTemperatureLow,
                data.Reserve4,
            };

            Frame frame = new Frame()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x2F],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x31, the same id that WriteDaliAddress writes.
        /// </summary>
        public DaliAddressResponse ReadDaliAddress()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x31],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DaliAddressResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var daliAddress = BytesHandler.BytesToStruct<DaliAddressResponse>(response);
                result = daliAddress;
            });
            return result;
        }

        /// <summary>
        /// Sends 8 bytes: the short addresses of channels 1 to 4 first, then their group addresses
        /// in the same channel order.
        /// </summary>
        public bool WriteDaliAddress(DaliAddressResponse data)
        {
            var bytes = new byte[] {
                data.Channel1ShortAddress,
                data.Channel2ShortAddress,
                data.Channel3ShortAddress,
                data.Channel4ShortAddress,
                data.Channel1GroupAddress,
                data.Channel2GroupAddress,
                data.Channel3GroupAddress,
                data.Channel4GroupAddress,
            };

            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x31],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x2A, the same id that WriteDimmingLimit writes.
        /// </summary>
        public DimmingLimitResponse ReadDimmingLimit()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x2A],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DimmingLimitResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var dimmingLimit = BytesHandler.BytesToStruct<DimmingLimitResponse>(response);
                result = dimmingLimit;
            });
            return result;
        }

        /// <summary>
        /// Sends three bytes in the order Enable, MinDimPercentage, MaxDimPercentage; no range or
        /// ordering check is made here, so any byte values pass through.
        /// </summary>
        public bool WriteDimmingLimit(DimmingLimitResponse data)
        {
            var bytes = new byte[] {
                data.Enable,
                data.MinDimPercentage,
                data.MaxDimPercentage,
            };

            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x2A],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x21; ReadLampOnTime sends the same request and differs only in the
        /// struct used to decode the reply.
        /// </summary>
        public DCEmergencyResponse ReadDcEmergency()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x21],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DCEmergencyResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var dcEmergency = BytesHandler.BytesToStruct<DCEmergencyResponse>(response);
                result = dcEmergency;
            });
            return result;
        }

        /// <summary>
        /// Builds a 24-byte payload when Reserved2 has three bytes: Version, the three reserved
        /// bytes, then twenty single-byte fields from DCLightLevelLocked through Reserve6.
        /// </summary>
        public bool WriteDcEmergency(DCEmergencyResponse data)
        {
            var bytes = new List<byte> {
                data.Version,
            };
            // When Reserved2 is null or has fewer than three bytes, three zero bytes take its
            // place, so DCLightLevelLocked still lands at offset 4.
            if (data.Reserved2 != null && data.Reserved2.Length >=3)
            {
                bytes.AddRange(data.Reserved2);
            } else {
                bytes.AddRange(new byte[3]);
            }
            // From here the offsets match WriteLampOnTime byte for byte. EmergencyColorTemp and
            // EmergencyColorTemp2 sit at offsets 21 and 22, where that method puts the high and
            // low color temperature bytes.
            bytes.Add(data.DCLightLevelLocked);
            bytes.Add(data.DALIParameterLocked);
            bytes.Add(data.Enable);
            bytes.Add(data.SetLampOnValuesCmd);
            bytes.Add(data.SetLampOnTime0);
            bytes.Add(data.SetLampOnTime1);
            bytes.Add(data.SetLampOnTime2);
            bytes.Add(data.SetLampOnTime3);
            bytes.Add(data.Reserve3);
            bytes.Add(data.Reserve4);
            bytes.Add(data.Reserve5);
            bytes.Add(data.SetDriverLifetimeValuesCmd);
            bytes.Add(data.SetDriverLifetime0);
            bytes.Add(data.SetDriverLifetime1);
            bytes.Add(data.SetDriverLifetime2);
            bytes.Add(data.SetDriverLifetime3);
            bytes.Add(data.EmergencyLevel);
            bytes.Add(data.EmergencyColorTemp);
            bytes.Add(data.EmergencyColorTemp2);
            bytes.Add(data.Reserve6);

            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x21],
                Data = bytes.ToArray()
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x27; this class has no method that writes this id.
        /// </summary>
        public DiagnosticResponse ReadDiagnostic()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x27],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DiagnosticResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var diagnostic = BytesHandler.BytesToStruct<DiagnosticResponse>(response);
                result = diagnostic;
            });
            return result;
        }

        /// <summary>
        /// Sends the same parameter 0x21 request as ReadDcEmergency and decodes the reply as a
        /// LampOnTimeResponse.
        /// </summary>
        public LampOnTimeResponse ReadLampOnTime()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x21],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new LampOnTimeResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var lampOnTime = BytesHandler.BytesToStruct<LampOnTimeResponse>(response);
                result = lampOnTime;
            });
            return result;
        }


        /// <summary>
        /// Sends 24 bytes under parameter 0x21 in the same layout as WriteDcEmergency, except that
        /// the color temperature comes from a single field split here into two bytes.
        /// </summary>
        public bool WriteLampOnTime(LampOnTimeResponse lamp)
        {
            // Only bits 8 to 15 and 0 to 7 of emergency_color_temperature are sent, high byte
            // first. For example, 4000 (0x0FA0) becomes 0x0F then 0xA0, and any higher bits are
            // dropped.
            byte high = (byte)((lamp.emergency_color_temperature >> 8) & 0xFF);
            byte low = (byte)(lamp.emergency_color_temperature & 0xFF);

            var bytes = new byte[]
            {
                lamp.version,
                lamp.reserve0,
                lamp.reserve1,
                lamp.reserve2,
                lamp.dc_light_level_locked,
                lamp.dali_parameter_locked,
                lamp.emergency_enable,
                lamp.set_lamp_on_values_cmd,
                lamp.set_lamp_on_time_0,
                lamp.set_lamp_on_time_1,
                lamp.set_lamp_on_time_2,
                lamp.set_lamp_on_time_3,
                lamp.reserve3,
                lamp.reserve4,
                lamp.reserve5,
                lamp.set_driver_lifetime_values_cmd,
                lamp.set_driver_lifetime_0,
                lamp.set_driver_lifetime_1,
                lamp.set_driver_lifetime_2,
                lamp.set_driver_lifetime_3,
                lamp.emergency_level,
                high,
                low,
                lamp.reserve6
            };


            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x21],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x44; the default struct is returned if the callback has not assigned a
        /// reply by the time SendData returns.
        /// </summary>
        public MemoryBank01Response ReadMemoryBank01()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x44],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new MemoryBank01Response();
            HIDDeviceHandler.Instance.SendData(packet, (response) => {
                result = BytesHandler.BytesToStruct<MemoryBank01Response>(response);
            });
            return result;
        }


        /// <summary>
        /// Sends the caller's bytes unchanged as the payload for parameter 0x44. BuildPacket allows
        /// at most 252 data bytes (255 minus flag, op code and parameter) and throws
        /// ArgumentException beyond that. A null array produces a frame with no data.
        /// </summary>
        public bool WriteMemoryBank01(byte[] data)
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x44],
                Data = data
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x62, the same id that WriteMemoryBank207 writes.
        /// </summary>
        public MemoryBank207Response ReadMemoryBank207()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x62],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new MemoryBank207Response();
            HIDDeviceHandler.Instance.SendData(packet, (response) => {
                result = BytesHandler.BytesToStruct<MemoryBank207Response>(response);
            });
            return result;
        }


        /// <summary>
        /// The same raw pass-through as WriteMemoryBank01, for parameter 0x62 and with the same
        /// 252-byte ceiling.
        /// </summary>
        public bool WriteMemoryBank207(byte[] data)
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x62],
                Data = data
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x85 and decodes the reply as an EndOfLifeResponse.
        /// </summary>
        public EndOfLifeResponse ReadEndOfLife()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x85],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new EndOfLifeResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var endOfLife = BytesHandler.BytesToStruct<EndOfLifeResponse>(response);
                result = endOfLife;
            });
            return result;
        }

        /// <summary>
        /// Sends ten bytes under parameter 0x23: enable at offset 6, luminaireEndOfLife at offset
        /// 7, and zeros at offsets 0 to 5, 8 and 9.
        /// </summary>
        public bool WriteEndOfLife(byte enable, byte luminaireEndOfLife)
        {
            byte[] bytes = new byte[] {
                0,
                0,
                0,
                0,
                0,
                0,
                enable,
                luminaireEndOfLife,
                0,
                0
            };
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x23],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Sends the same parameter 0x2F request as ReadDaliSetting and decodes the reply as a
        /// DC010vSettingResponse.
        /// </summary>
        public DC010vSettingResponse Read010vData()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x2F],
                Data = null
            };

            var packet = BuildPacket(frame);
            var result = new DC010vSettingResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var setting = BytesHandler.BytesToStruct<DC010vSettingResponse>(response);
                result = setting;
            });
            return result;
        }

        /// <summary>
        /// Sends 12 bytes under 0x2F: DimmingCurve, then three values as High then Low, then
        /// DimToZeroByte, then two more High/Low values. Unlike WriteDaliSetting, no leading zero
        /// bytes come first.
        /// </summary>
        public bool Write010vData(DC010vSettingResponse setting)
        {
            var bytes = new byte[]
            {
            setting.DimmingCurve,
            setting.MaxDimVolHigh,
            setting.MaxDimVolLow,
            setting.MinDimVolHigh,
            setting.MinDimVolLow,
            setting.MinOutputHigh,
            setting.MinOutputLow,
            setting.DimToZeroByte,
            setting.LampOnVolHigh,
            setting.LampOnVolLow,
            setting.LampOffVolHigh,
            setting.LampOffVolLow,
            };

            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x2F],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x41, the same id that WriteDirtyBytes writes.
        /// </summary>
        public DirtyBytesResponse ReadDirtyByte()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x41],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new DirtyBytesResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var dirtyBytes = BytesHandler.BytesToStruct<DirtyBytesResponse>(response);
                result = dirtyBytes;
            });
            return result;
        }

        /// <summary>
        /// Passes the caller's array through unchanged as the payload for parameter 0x41; the same
        /// 252-byte limit applies, and null sends a frame with no data.
        /// </summary>
        public bool WriteDirtyBytes(byte[] bits)
        {
            var bytes = bits;
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x41],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x40, the id WriteDirtyByteCheck writes its fixed pattern to, and
        /// decodes it with the same struct as ReadDirtyByte.
        /// </summary>
        public DirtyBytesResponse ReadDirtyByteCheck()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x40],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new DirtyBytesResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var dirtyBytes = BytesHandler.BytesToStruct<DirtyBytesResponse>(response);
                result = dirtyBytes;
            });
            return result;
        }

        public bool WriteDirtyByteCheck()
        {
            // A fixed four-byte payload; the caller supplies nothing, so the frame length is
            // always 2 + 1 + 4 = 7.
            var bytes = new byte[] { 0xAA, 0x55, 0x5A, 0xA5 };
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x40],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Reads parameter 0x11, the same id that WriteIntelligentClo writes.
        /// </summary>
        public IntelligentCloResponse ReadIntelligentClo()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = ReadFlag,
                OpCode = ReadOpCode,
                Parameter = [0x11],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = new IntelligentCloResponse();
            var success = HIDDeviceHandler.Instance.SendData(packet, (response) => {
                var closData = BytesHandler.BytesToStruct<IntelligentCloResponse>(response);
                result = closData;
            });
            return result;
        }

        /// <summary>
        /// Sends 16 bytes: Enable, then seven Temperature/LifeTime pairs in index order 1 to 7,
        /// each temperature directly before its lifetime, then Difference.
        /// </summary>
        public bool WriteIntelligentClo(IntelligentCloResponse data)
        {
            var bytes = new byte[]
            {
                data.Enable,
                data.Temperature1,
                data.LifeTime1,
                data.Temperature2,
                data.LifeTime2,
                data.Temperature3,
                data.LifeTime3,
                data.Temperature4,
                data.LifeTime4,
                data.Temperature5,
                data.LifeTime5,
                data.Temperature6,
                data.LifeTime6,
                data.Temperature7,
                data.LifeTime7,
                data.Difference,
            };

            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x11],
                Data = bytes
            };
            var packet = BuildPacket(frame);
            var sent = HIDDeviceHandler.Instance.SendData(packet, (response) => {
            }, 200, true);
            return sent;
        }

        /// <summary>
        /// Sends op code 0x43 for parameter 0x02 with no data, so the length byte is 3; like the
        /// other writes, it reports only SendData's result.
        /// </summary>
        public bool TransComplete()
        {
            Frame frame = new()
            {
                InterfaceType = HIDCommand.InterfaceType.TwoWire,
                Flags = WriteFlag,
                OpCode = WriteOpCode,
                Parameter = [0x02],
                Data = null
            };
            var packet = BuildPacket(frame);
            var result = HIDDeviceHandler.Instance.SendData(packet, (response) => { }, 200, true);
            return result;
        }

        /// <summary>
        /// Sends a hand-built packet without going through BuildPacket: frame type 0x03 and length
        /// 3, with three payload bytes at offsets 4 to 6 and two CRC placeholders at offsets 7 and
        /// 8. The method returns true whatever SendData reports.
        /// </summary>
        public bool Bee()
        {
            var packet = new byte[] { 0xAA, 0x55, 0x03, 0x03, 0x00, 0xB6, 0x6B, 0x00, 0x00 };
            var temp = packet.ToArray();
            var byte3 = new byte[3];
            // The CRC input is the same span BuildPacket would use, namely the length-byte count
            // of bytes starting at offset 4.
            Array.Copy(temp, 4, byte3, 0, 3);
            var crc16 = NORMEMEX.Common.Utils.CRCUtil.ChecksumCalcCRC16(byte3);
            // The checksum overwrites the two placeholder zeros, low byte first, matching the byte
            // order BuildPacket appends.
            packet[7] = (byte)(crc16 & 0xFF);
            packet[8] = (byte)((crc16 >> 8) & 0xFF);
            var result = HIDDeviceHandler.Instance.SendData(packet, (response) => { }, 200, true);
            return true;
        }

        #endregion

        #region Algorithms
        /// <summary>
        /// ReadFlag and WriteFlag are both 0x00, so on the wire reads and writes differ only by op
        /// code, 0x42 against 0x43, and by whether data follows the parameter.
        /// </summary>
        private static readonly byte ReadFlag = 0x00;
        private static readonly byte ReadOpCode =0x42;
        private static readonly byte WriteFlag = 0x00;
        private static readonly byte WriteOpCode = 0x43;
        /// <summary>
        /// Produces AA 55, frame type 02, length, flag, op code, parameter bytes, data bytes, then
        /// the CRC16 low and high bytes. For ReadIdentification (parameter 01, no data), length is
        /// 3 and the bytes before the CRC are AA 55 02 03 00 42 01, giving a nine-byte packet.
        /// </summary>
        public byte[] BuildPacket(Frame frame)
        {
            // The length counts only what lies between the length byte and the CRC; it excludes
            // the start bytes, frame type, the length byte itself and the CRC.
            int length = 2 // line status + op_code
                                    + (frame.Parameter?.Length ?? 0)
                                    + (frame.Data?.Length ?? 0);
            // The length must fit in one byte, so with a one-byte parameter the data may be at
            // most 252 bytes. At 253 this throws before anything is written.
            if (length > 0xFF) throw new ArgumentException("Length of data over 255");

            using var ms = new MemoryStream();
            ms.WriteByte(0xAA);              // start of frame
            ms.WriteByte(0x55);              // start of frame
            ms.WriteByte(0x02);              // frame type
            ms.WriteByte((byte)length);      // length
            ms.WriteByte(frame.Flags);       // line status
            ms.WriteByte(frame.OpCode);      // op_code
            // Parameter is written without a null check while Data is checked; every frame built
            // in this class sets a one-byte parameter.
            ms.Write(frame.Parameter);       // parameters
            if (frame.Data != null)
                ms.Write(frame.Data, 0, frame.Data.Length); // data

            // Snapshot taken before the CRC is appended; the same stream is then extended, so the
            // returned array is this snapshot plus two bytes.
            var frameWithoutCRC = ms.ToArray();
            var temp = new byte[length];
            // Offset 4 skips the two start bytes, the frame type and the length byte, so the CRC
            // runs over exactly length bytes: flag, op code, parameter and data.
            Array.Copy(frameWithoutCRC, 4, temp, 0, length);
            var crc16 = NORMEMEX.Common.Utils.CRCUtil.ChecksumCalcCRC16(temp);

            // 加入 CRC16 (Little Endian)
            ms.WriteByte((byte)(crc16 & 0xFF));        // low byte
            ms.WriteByte((byte)((crc16 >> 8) & 0xFF)); // high byte

            return ms.ToArray();
        }


        #endregion
    }
}
