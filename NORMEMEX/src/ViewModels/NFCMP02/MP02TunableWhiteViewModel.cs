/*
 * Moves tunable white settings between the NFC device and the bound properties through the shared
 * NFCProtocol instance. Reading copies the device's current values into the properties. Writing
 * takes a snapshot of the properties in byte and ushort widths, splits each 16-bit value into high
 * and low bytes, and sends them. CheckAfterCompleting then reads the device again and compares
 * each value with that snapshot, so it is only meaningful after Writing; before that, every
 * snapshot field is still 0.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02TunableWhiteViewModel : ViewModelBase, IFunction
    {
        /// <summary>
        /// Snapshot of the values last sent by Writing, stored at wire width so the check compares
        /// what was sent rather than the properties, which may have been edited since.
        /// </summary>
        private byte _writtenDT8OperationMode;

        private ushort _writtenColdAOC;

        private ushort _writtenWarmAOC;

        private ushort _writtenPhysicalWarmest;

        private ushort _writtenPhysicalCoolest;

        private ushort _writtenTCWarmest;

        private ushort _writtenTCCoolest;

        public FunctionNames FunctionName => FunctionNames.TunableWhite;

        public byte? Bit => null;

        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public bool IsSupport { get; set; }

        public string MapAddress { get; set; }

        [Reactive]
        public int DT8OperationMode { get; set; }

        [Reactive]
        public int ColdAOC { get; set; }

        [Reactive]
        public int WarmAOC { get; set; }

        [Reactive]
        public int PhysicalWarmest { get; set; }

        [Reactive]
        public int PhysicalCoolest { get; set; }

        [Reactive]
        public int TCWarmest { get; set; }

        [Reactive]
        public int TCCoolest { get; set; }

        public string CheckAfterCompleting()
        {
            TunableWhiteResponse obj = NFCProtocol.Instance.ReadTunableWhiteData();

            // Fields are checked in a fixed order, and the first mismatch returns a message naming
            // that field; later fields are not checked.
            if (obj.DT8OperationMode!= _writtenDT8OperationMode)
            {
                return "Error in writing the " + FunctionName + " (DT8OperationMode)";
            }

            if (obj.AocCoolWhite != _writtenColdAOC)
            {
                return "Error in writing the " + FunctionName + " (ColdAOC)";
            }
            if (obj.AocWarmWhite != _writtenWarmAOC)
            {
                return "Error in writing the " + FunctionName + " (WarmAOC)";
            }
            if (obj.PhysicalWarmest != _writtenPhysicalWarmest)
            {
                return "Error in writing the " + FunctionName + " (PhysicalWarmest)";
            }
            if (obj.PhysicalCoolest != _writtenPhysicalCoolest)
            {
                return "Error in writing the " + FunctionName + " (PhysicalCoolest)";
            }
            if (obj.TcWarmest != _writtenTCWarmest)
            {
                return "Error in writing the " + FunctionName + " (TCWarmest)";
            }
            if (obj.TcCoolest != _writtenTCCoolest)
            {
                return "Error in writing the " + FunctionName + " (TCCoolest)";
            }

            // An empty string means every read-back value matched the snapshot.
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            TunableWhiteResponse obj = NFCProtocol.Instance.ReadTunableWhiteData();
            // Device values are byte or ushort and widen into the int properties without loss.
            DT8OperationMode = obj.DT8OperationMode;
            ColdAOC = obj.AocCoolWhite;
            WarmAOC = obj.AocWarmWhite;
            PhysicalWarmest = obj.PhysicalWarmest;
            PhysicalCoolest = obj.PhysicalCoolest;
            TCWarmest = obj.TcWarmest;
            TCCoolest = obj.TcCoolest;
            // The result is true in every case; a failed read is not reported here.
            return true;
        }

        public ValidationMessage Validate()
        {
            // No range or consistency checks are made, so any int value reaches the narrowing
            // casts in Writing.
            return new ValidationMessage { IsValid = true };
        }

        public List<ParamItemType> Writing()
        {
            // The casts keep only the low bits. For example, 300 becomes 44 as a byte, and 70000
            // becomes 4464 as a ushort.
            _writtenDT8OperationMode = (byte)DT8OperationMode;
            _writtenColdAOC = (ushort)ColdAOC;
            _writtenWarmAOC = (ushort)WarmAOC;
            _writtenPhysicalWarmest = (ushort)PhysicalWarmest;
            _writtenPhysicalCoolest = (ushort)PhysicalCoolest;
            _writtenTCWarmest = (ushort)TCWarmest;
            _writtenTCCoolest = (ushort)TCCoolest;

            // Each ushort is split into two bytes, high byte first. For example, 4660 (0x1234)
            // gives High 0x12 and Low 0x34.
            TunableWhiteResponse obj = new TunableWhiteResponse
            {
                DT8OperationMode = _writtenDT8OperationMode,
                AocCoolWhiteHigh = (byte)((_writtenColdAOC >> 8) & 0xFF),
                AocCoolWhiteLow = (byte)(_writtenColdAOC & 0xFF),
                AocWarmWhiteHigh = (byte)((_writtenWarmAOC >> 8) & 0xFF),
                AocWarmWhiteLow = (byte)(_writtenWarmAOC & 0xFF),
                PhysicalWarmestHigh = (byte)((_writtenPhysicalWarmest >> 8) & 0xFF),
                PhysicalWarmestLow = (byte)(_writtenPhysicalWarmest & 0xFF),
                PhysicalCoolestHigh = (byte)((_writtenPhysicalCoolest >> 8) & 0xFF),
                PhysicalCoolestLow = (byte)(_writtenPhysicalCoolest & 0xFF),
                TcWarmestHigh = (byte)((_writtenTCWarmest >> 8) & 0xFF),
                TcWarmestLow = (byte)(_writtenTCWarmest & 0xFF),
                TcCoolestHigh = (byte)((_writtenTCCoolest >> 8) & 0xFF),
                TcCoolestLow = (byte)(_writtenTCCoolest & 0xFF),
            };

            NFCProtocol.Instance.WriteTunableWhite(obj);

            // The list of parameter items is always empty.
            return new List<ParamItemType>();
        }
    }
}
