/*
 * Holds the end-of-life settings for one subpage: an enabled flag and the rated luminaire life,
 * which are exchanged with a parameter item. GetParams writes both as integers with report lines,
 * and Update reads them back by prop name through the same properties, so the life setter's null
 * handling applies. Validate accepts every state.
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
    public class EndOfLifeSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        /// <summary>
        /// サポート有無
        /// </summary>
        private bool _IsSupport = true;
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
        /// 寿命計算時の定格使用時間
        /// </summary>
        private int? _LuminaireEndOfLife = 0;

        /// <summary>
        /// A null input is stored as 0; when 0 is already stored, the value steps to 1 and back so
        /// that a change notification still fires.
        /// </summary>
        public int? LuminaireEndOfLife
        {
            get { return _LuminaireEndOfLife; }
            set
            {
                if (!value.HasValue)
                {
                    if (_LuminaireEndOfLife == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _LuminaireEndOfLife, 1);
                    }

                    this.RaiseAndSetIfChanged(ref _LuminaireEndOfLife, 0);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _LuminaireEndOfLife, value);
                }
            }
        }

        /// <summary>
        /// パラメータを取得する。
        /// </summary>
        /// <returns>パラメータ</returns>
        public List<ParamItemType> GetParams()
        {
            List<PropJsonType> props = [];
            List<PropReportItemType> propReports = [];

            // <- enabled ->
            props.Add(new()
            {
                propName = "enabled",
                value = Convert.ToInt32(IsEnabled)
            });

            // The report shows "True" or "False", while the written value is 1 or 0 from
            // Convert.ToInt32.
            propReports.Add(new()
            {
                name = "Enabled",
                value = IsEnabled.ToString()
            });

            // <- luminaire_end_of_life ->
            props.Add(new()
            {
                propName = "luminaire_end_of_life",
                value = Convert.ToInt32(LuminaireEndOfLife)
            });

            // A null life is written and reported as 0; the report appends "Khrs", so 50 reads
            // "50Khrs".
            propReports.Add(new()
            {
                name = "Luminaire End Of Life",
                value = $"{Convert.ToInt32(LuminaireEndOfLife)}Khrs"
            });

            // Returns one item under the default section with the "End Of Life" label.
            return
            [
                Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME, "End Of Life", SectionNames.SECTION_DEFAULT, props, propReports)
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

                if (prop.name == "luminaire_end_of_life")
                {
                    // Assigned through the setter, so the stored value stays non-null.
                    LuminaireEndOfLife = Convert.ToInt32(prop.value);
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
    }

}
