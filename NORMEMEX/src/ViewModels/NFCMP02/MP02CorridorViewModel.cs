/*
 * Maps a device's corridor settings onto bindable properties and moves them over NFC. Reading
 * pulls one corridor record through the shared NFCProtocol instance into the properties. Writing
 * packs the current properties into a CorridorResponse and sends it. CheckAfterCompleting reads
 * the record again and compares it field by field with the same properties, so it only confirms a
 * write if they are left unchanged between Writing and the check. Levels 1 to 3 each carry an on
 * level, a run-on time and a fade-down time, while level 4 carries only an on level.
 */
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.Common.Config;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    /// <summary>
    /// The IFunction members sit in the first region, next to the corridor values. The four on
    /// levels live in SliderViewModel instances whose Value is read as a nullable number and
    /// treated as 0 when null.
    /// </summary>
    public class MP02CorridorViewModel : ViewModelBase, IFunction
    {
        #region IFunction interface
        public FunctionNames FunctionName => FunctionNames.Corridor;
        public byte? Bit => 0;
        [Reactive] public bool IsChecked { get; set; }
        [Reactive] public bool IsSupport { get; set; }
        public string MapAddress { get; set; } = null!;
        #endregion

        #region ATTRIBUTE
        [Reactive] public bool Enabled { get; set; }
        [Reactive] public bool DisplayLockOption { get; set; }
        [Reactive] public bool Locked { get; set; }
        /// <summary>
        /// Sent and checked as a single byte, so only the low 8 bits survive: a value of 260 goes
        /// out as 4, and the check also expects 4.
        /// </summary>
        [Reactive] public int FadeOnTime { get; set; }
        #endregion

        #region LEVEL 01
        [Reactive] public SliderViewModel OnLevel01VM { get; set; } = null!;
        private int? _OnLevel01RunOnTime;
        /// <summary>
        /// A null assignment is stored as 0 rather than null. RaiseAndSetIfChanged only raises a
        /// change when the value differs, so when the field already holds 0 it is first moved to 1
        /// and then back to 0. That raises two notifications, so anything bound to it sees the
        /// value refresh to 0. The field itself is null until it is first set.
        /// </summary>
        public int? OnLevel01RunOnTime
        {
            get => _OnLevel01RunOnTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel01RunOnTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, value);
            }
        }

        private int? _OnLevel01FadeDownTime;
        /// <summary>
        /// Uses the same null-to-0 handling as OnLevel01RunOnTime, including the brief step through
        /// 1 when the field already holds 0.
        /// </summary>
        public int? OnLevel01FadeDownTime
        {
            get => _OnLevel01FadeDownTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel01FadeDownTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, value);
            }
        }
        #endregion

        #region LEVEL 02
        [Reactive] public SliderViewModel OnLevel02VM { get; set; } = null!;
        private int? _OnLevel02RunOnTime;
        /// <summary>
        /// Same null handling as the level 1 properties; Writing sends this value as two bytes,
        /// high then low.
        /// </summary>
        public int? OnLevel02RunOnTime
        {
            get => _OnLevel02RunOnTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel02RunOnTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, value);
            }
        }

        private int? _OnLevel02FadeDownTime;
        /// <summary>
        /// Same null-to-0 handling as the other timing properties; sent and checked as a single
        /// byte.
        /// </summary>
        public int? OnLevel02FadeDownTime
        {
            get => _OnLevel02FadeDownTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel02FadeDownTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, value);
            }
        }
        #endregion

        #region LEVEL 03
        [Reactive] public SliderViewModel OnLevel03VM { get; set; } = null!;
        private int? _OnLevel03RunOnTime;
        /// <summary>
        /// Same null-to-0 handling as the level 1 and 2 run-on times, with the same two-byte split
        /// on write.
        /// </summary>
        public int? OnLevel03RunOnTime
        {
            get => _OnLevel03RunOnTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel03RunOnTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, value);
            }
        }

        private int? _OnLevel03FadeDownTime;
        /// <summary>
        /// Same null-to-0 handling as the other fade-down times; only its low 8 bits are sent.
        /// </summary>
        public int? OnLevel03FadeDownTime
        {
            get => _OnLevel03FadeDownTime;
            set
            {
                if (value == null)
                {
                    if (_OnLevel03FadeDownTime == 0)
                        this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, 1);
                    this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, 0);
                }
                else
                    this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, value);
            }
        }
        #endregion

        #region LEVEL 04
        /// <summary>
        /// Level 4 has an on level only; no run-on or fade-down time is read, written or checked
        /// for it.
        /// </summary>
        [Reactive] public SliderViewModel OnLevel04VM { get; set; } = null!;
        #endregion

        /// <summary>
        /// All four sliders are created with the same arguments and a percent unit, so each on
        /// level starts from the same state until Reading fills it.
        /// </summary>
        public MP02CorridorViewModel()
        {
            OnLevel01VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
            OnLevel02VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
            OnLevel03VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
            OnLevel04VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
        }

        /// <summary>
        /// Reads the corridor record once and compares its fields in a fixed order, returning the
        /// message for the first mismatch only; once one field differs, the later ones are not
        /// checked. Each expected value is built with the same null-to-0 and cast rules as Writing,
        /// so a value narrowed on write still compares equal.
        /// </summary>
        public string CheckAfterCompleting()
        {
            var readBack = NFCProtocol.Instance.ReadCorridor();

            if (readBack.Enable != (Enabled == true ? 1 : 0))
                return "Error in writing the Corridor (Enable)";

            if (readBack.LockIntoCorridorMode != (Locked == true ? 1 : 0))
                return "Error in writing the Corridor (LockIntoCorridorMode)";

            if (readBack.FadeOnTime != (byte)FadeOnTime)
                return "Error in writing the Corridor (FadeOnTime)";

            if (readBack.OnLevel1 != (byte)(OnLevel01VM.Value ?? 0))
                return "Error in writing the Corridor (OnLevel1)";

            // Compared as a 16-bit value: for 300 the expectation is 300, matching the high byte 1
            // and low byte 44 that Writing sent. Values above 65535 lose their upper bits here,
            // just as in Writing.
            if (readBack.RunOnTime1 != (ushort)(OnLevel01RunOnTime ?? 0))
                return "Error in writing the Corridor (RunOnTime1)";

            if (readBack.FadeDownTime1 != (byte)(OnLevel01FadeDownTime ?? 0))
                return "Error in writing the Corridor (FadeDownTime1)";

            if (readBack.OnLevel2 != (byte)(OnLevel02VM.Value ?? 0))
                return "Error in writing the Corridor (OnLevel2)";

            if (readBack.RunOnTime2 != (ushort)(OnLevel02RunOnTime ?? 0))
                return "Error in writing the Corridor (RunOnTime2)";

            if (readBack.FadeDownTime2 != (byte)(OnLevel02FadeDownTime ?? 0))
                return "Error in writing the Corridor (FadeDownTime2)";

            if (readBack.OnLevel3 != (byte)(OnLevel03VM.Value ?? 0))
                return "Error in writing the Corridor (OnLevel3)";

            if (readBack.RunOnTime3 != (ushort)(OnLevel03RunOnTime ?? 0))
                return "Error in writing the Corridor (RunOnTime3)";

            if (readBack.FadeDownTime3 != (byte)(OnLevel03FadeDownTime ?? 0))
                return "Error in writing the Corridor (FadeDownTime3)";

            if (readBack.OnLevel4 != (byte)(OnLevel04VM.Value ?? 0))
                return "Error in writing the Corridor (OnLevel4)";

            // An empty string means every compared field matched.
            return string.Empty;
        }

        /// <summary>
        /// Copies one fresh corridor read into the properties and always returns true.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            var response = NFCProtocol.Instance.ReadCorridor();
            // Any value other than 1 reads as disabled; Locked below follows the same rule.
            Enabled = response.Enable == 1;
            Locked = response.LockIntoCorridorMode == 1;
            FadeOnTime = response.FadeOnTime;

            OnLevel01VM.Value = response.OnLevel1;
            // Goes through the property setter, so the new value raises a change notification just
            // as an edit would.
            OnLevel01RunOnTime = response.RunOnTime1;
            OnLevel01FadeDownTime = response.FadeDownTime1;

            OnLevel02VM.Value = response.OnLevel2;
            OnLevel02RunOnTime = response.RunOnTime2;
            OnLevel02FadeDownTime = response.FadeDownTime2;

            OnLevel03VM.Value = response.OnLevel3;
            OnLevel03RunOnTime = response.RunOnTime3;
            OnLevel03FadeDownTime = response.FadeDownTime3;

            OnLevel04VM.Value = response.OnLevel4;
            return true;
        }

        /// <summary>
        /// No range checks are made here; out-of-range values are only narrowed by the casts in
        /// Writing.
        /// </summary>
        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true };
        }

        /// <summary>
        /// Builds the full corridor record from the current properties and writes it in one call;
        /// null run-on, fade-down and slider values go out as 0.
        /// </summary>
        public List<ParamItemType> Writing()
        {
            // Each run-on time is split into two bytes: 300 (0x012C) gives a high byte of 0x01 and
            // a low byte of 0x2C. Booleans become 1 or 0, and every other value is cast to a byte,
            // keeping its low 8 bits.
            CorridorResponse corridorResponse = new()
            {
                // Write configuration
                Enable = Enabled ? (byte)1 : (byte)0,
                LockIntoCorridorMode = Locked ? (byte)1 : (byte)0,
                FadeOnTime = (byte)FadeOnTime,

                OnLevel1 = (byte)(OnLevel01VM.Value ?? 0),
                RunOnTime1High = (byte)(((int)(OnLevel01RunOnTime ?? 0) >> 8) & 0xFF),
                RunOnTime1Low = (byte) ((int)(OnLevel01RunOnTime ?? 0) & 0xFF),
                FadeDownTime1 = (byte)(OnLevel01FadeDownTime ?? 0),

                OnLevel2 = (byte)(OnLevel02VM.Value ?? 0),
                RunOnTime2High = (byte)(((int)(OnLevel02RunOnTime ?? 0) >> 8) & 0xFF),
                RunOnTime2Low = (byte)((int)(OnLevel02RunOnTime ?? 0) & 0xFF),
                FadeDownTime2 = (byte)(OnLevel02FadeDownTime ?? 0),

                OnLevel3 = (byte)(OnLevel03VM.Value ?? 0),
                RunOnTime3High = (byte)(((int)(OnLevel03RunOnTime ?? 0) >> 8) & 0xFF),
                RunOnTime3Low = (byte)((int)(OnLevel03RunOnTime ?? 0) & 0xFF),
                FadeDownTime3 = (byte)(OnLevel03FadeDownTime ?? 0),

                OnLevel4 = (byte)(OnLevel04VM.Value ?? 0),
            };
            // Returns an empty list once the write call has returned.
            NFCProtocol.Instance.WriteCorridor(corridorResponse);
            
            return new();
        }
    }
}
