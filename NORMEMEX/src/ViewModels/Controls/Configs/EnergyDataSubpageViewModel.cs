/*
 * Holds energy readings as display strings, all starting as "-" with support switched off. Update
 * ignores the item it is given and GetParams returns an empty list, so this subpage adds no
 * parameters and takes none from them. Any reading shown must therefore be assigned to the string
 * properties directly.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class EnergyDataSubpageViewModel : ViewModelBase, ISubpageViewModel
    {
        /// <summary>
        /// サポート有無
        /// </summary>
        [Reactive]
        public bool IsSupport { get; set; }

        /// <summary>
        /// 有効電力
        /// </summary>
        [Reactive]
        public string ActivePower { get; set; }

        /// <summary>
        /// 有効エネルギー
        /// </summary>
        [Reactive]
        public string ActiveEnergy { get; set; }

        /// <summary>
        /// 皮相電力
        /// </summary>
        [Reactive]
        public string ApparentPower { get; set; }

        /// <summary>
        /// 皮相エネルギー
        /// </summary>
        [Reactive]
        public string ApparentEnergy { get; set; }

        /// <summary>
        /// 負荷側有効電力
        /// </summary>
        [Reactive]
        public string ActivePowerLoadSide { get; set; }

        /// <summary>
        /// 負荷側有効エネルギー
        /// </summary>
        [Reactive]
        public string ActiveEnergyLoadSide { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnergyDataSubpageViewModel()
        {
            // Starts unsupported, and every reading shows "-" until it is assigned.
            IsSupport = false;
            ActivePower = "-";
            ActiveEnergy = "-";
            ApparentPower = "-";
            ApparentEnergy = "-";
            ActivePowerLoadSide = "-";
            ActiveEnergyLoadSide = "-";
        }

        /// <summary>
        /// Reads nothing from the item, so the readings keep whatever values were last assigned.
        /// </summary>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
        }

        public List<ParamItemType> GetParams()
        {
            // Empty, so this subpage contributes nothing to the written parameters.
            return [];
        }
    }
}
