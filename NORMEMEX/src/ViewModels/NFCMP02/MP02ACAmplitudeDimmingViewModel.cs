/*
 * Registers the AC amplitude dimming function under its name with checkable and supported flags
 * that notify the view. Every other IFunction member throws NotSupportedException.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02ACAmplitudeDimmingViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName { get => FunctionNames.ACAmplitudeDimming; }

        /// <summary>
        /// DirtyBytes.Writing reads Bit only after IsChecked and IsSupport are both true, so while
        /// either stays false (their default) this getter is not reached there.
        /// </summary>
        public byte? Bit => throw new NotSupportedException();

        [Reactive] public bool IsChecked { set; get; }
        [Reactive] public bool IsSupport { set; get; }

        public string MapAddress { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public string CheckAfterCompleting()
        {
            throw new NotSupportedException();
        }

        public bool Reading(ReadingParameters item)
        {
            throw new NotSupportedException();
        }

        public ValidationMessage Validate()
        {
            throw new NotSupportedException();
        }

        public List<ParamItemType> Writing()
        {
            throw new NotSupportedException();
        }
    }
}
