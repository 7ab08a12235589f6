/*
 * Holds the integrated DALI power supply setting, and only its enabled flag is exchanged with
 * parameter items. GetParams writes the flag as 1 or 0 with a report line, and Update reads it
 * back by prop name. The output current strings and their visibility flag are neither written nor
 * read here; they keep the "-" and false set in the constructor unless assigned directly. Validate
 * accepts every state.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class IntegratedDALIPowerSupplySubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        /// <summary>
        /// サポート有無
        /// </summary>
        private bool _IsSupport;
        /// <summary>
        /// Raises a change notification only when the value differs; the constructor sets it to
        /// false.
        /// </summary>
        public bool IsSupport
        {
            get => _IsSupport;
            set => this.RaiseAndSetIfChanged(ref _IsSupport, value);
        }

        /// <summary>
        /// 有効無効
        /// </summary>
        [Reactive]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 出力電流表示
        /// </summary>
        [Reactive]
        public bool ShowOutputCurrent { get; set; }

        /// <summary>
        /// 保証出力電流
        /// </summary>
        [Reactive]
        public string GuaranteedOutputCurrent { get; set; }

        /// <summary>
        /// 最大出力電流
        /// </summary>
        [Reactive]
        public string MaximumOutputCurrent { get; set; }

        /// <summary>
        /// パラメータを取得する。
        /// </summary>
        /// <returns>パラメータ</returns>
        public List<ParamItemType> GetParams()
        {
            List<PropJsonType> props = [];
            List<PropReportItemType> propReports = [];

            props.Add(new()
            {
                propName = "enabled",
                value = Convert.ToInt32(IsEnabled)
            });

            // The report shows "True" or "False", while the written value is 1 or 0.
            propReports.Add(new()
            {
                name = "Enabled",
                value = IsEnabled.ToString()
            });

            // Returns one item under the default section with the "Integrated DALI Power Supply"
            // label.
            return
            [
                Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_INTEGRATED_DALI_POWER_SUPPLY_NAME, "Integrated DALI Power Supply", SectionNames.SECTION_DEFAULT, props, propReports)
            ];
        }

        /// <summary>
        /// パラメータから更新する
        /// </summary>
        /// <param name="item">パラメータ</param>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            item.props.ForEach(prop =>
            {
                if (prop.name == "enabled")
                {
                    // Only a value of 1 enables; 0 and every other value disable.
                    IsEnabled = prop.value == 1 ? true : false;
                }
            });
        }

        /// <summary>
        /// Accepts every state; nothing is checked.
        /// </summary>
        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }

        public IntegratedDALIPowerSupplySubpageViewModel()
        {
            // Starts unsupported with the current display hidden, and both current strings show
            // "-".
            IsSupport = false;
            ShowOutputCurrent = false;
            GuaranteedOutputCurrent = "-";
            MaximumOutputCurrent = "-";
        }
    }
}
