/*
 * Holds the dimming settings edited on one subpage and converts them to and from a parameter item.
 * The constructor sets defaults and fills the mesh partner list from MeshPartners. GetParams packs
 * mesh partner, fade time, dimming curve and failure level into a single item with matching report
 * lines, and adds the failure output channel when the BLE debug flag from GlobalSetting turns it
 * on. Update reads an item's props by name and assigns them through the same properties, so the
 * FadeTime and FailureLevel setters apply their null handling and FadeTimeRate stays in step.
 * Validate accepts every state.
 */
using AvaloniaEdit.Utils;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.Settings.DataModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;


namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// 調光設定ViewModel
    /// </summary>
    public class DimSettingSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        /// <summary>
        /// サポート有無
        /// </summary>
        private bool _IsSupport;
        /// <summary>
        /// Raises a change notification only when the value actually differs; the constructor sets
        /// it to true.
        /// </summary>
        public bool IsSupport
        {
            get => _IsSupport;
            set => this.RaiseAndSetIfChanged(ref _IsSupport, value);
        }

        /// <summary>
        /// メッシュパートナーID
        /// </summary>
        [Reactive]
        public int MeshPartnerId { get; set; }

        /// <summary>
        /// メッシュパートナー名
        /// </summary>
        [Reactive]
        public string MeshPartnerName { get; set; }

        /// <summary>
        /// 調光カーブ
        /// </summary>
        [Reactive]
        public int DimmingCurve { get; set; }

        /// <summary>
        /// フェードタイム
        /// </summary>
        private int? _fadetime;
        /// <summary>
        /// Nullable so that a cleared input can arrive as null; a null is never stored but replaced
        /// by MinLevel.
        /// </summary>
        public int? FadeTime
        {
            get { return _fadetime; }
            set
            {
                if (!value.HasValue)
                {
                    // When MinLevel is already stored, assigning MinLevel alone would raise no
                    // notification, so the value steps to MinLevel + 1 and back and two
                    // notifications fire; with MinLevel 0 the stored value goes 0, 1, 0.
                    if (_fadetime == MinLevel)
                    {
                        this.RaiseAndSetIfChanged(ref _fadetime, MinLevel + 1);
                    }

                    this.RaiseAndSetIfChanged(ref _fadetime, MinLevel);

                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _fadetime, value);
                }

                // Recomputed on every assignment, including a null input, as a tenth of the stored
                // value with one decimal place: 25 gives "2.5" and 0 gives "0.0".
                this.FadeTimeRate = ((_fadetime ?? 0) * 0.1).ToString("0.0");
            }
        }

        /// <summary>
        /// フェールアウトプットチャネル
        /// </summary>
        [Reactive]
        public int FailureOutputChannelIndex { get; set; }

        /// <summary>
        /// フェードタイム倍率
        /// </summary>
        [Reactive]
        public string FadeTimeRate { get; set; }

        /// <summary>
        /// フェールアウトプットチャネル表示
        /// </summary>
        [Reactive]
        public bool ShowFailureOutputChannel { get; set; }

        /// <summary>
        /// 最小値
        /// </summary>
        public int MinLevel { get; }

        /// <summary>
        /// 最大値
        /// </summary>
        public int MaxLevel { get; }

        /// <summary>
        /// フェールアウトレベル
        /// </summary>
        private int? _failureLevel;
        /// <summary>
        /// Same null handling as FadeTime, with MinLevel as the fallback, but no derived display
        /// value.
        /// </summary>
        public int? FailureLevel
        {
            get => _failureLevel;
            set
            {
                if (!value.HasValue)
                {
                    // Stepping to MinLevel + 1 and back makes a notification fire even when
                    // MinLevel is already stored.
                    if (_failureLevel == MinLevel)
                    {
                        this.RaiseAndSetIfChanged(ref _failureLevel, MinLevel + 1);
                    }
                    this.RaiseAndSetIfChanged(ref _failureLevel, MinLevel);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _failureLevel, value);
                }
            }
        }

        /// <summary>
        /// メッシュパートナーリスト
        /// </summary>
        [Reactive]
        public ObservableCollection<MeshPartnerListItem> MeshPartnerListItems { get; set; }

        /// <summary>
        /// メッシュパートナー
        /// </summary>
        [Reactive]
        public MeshPartnerListItem? MeshPartnerSelectedItem { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DimSettingSubpageViewModel(GlobalSetting setting)
        {
            IsSupport = true;
            // 0xFF is the default partner id, and its display name is looked up from MeshPartners.
            MeshPartnerId = 0xFF;
            MeshPartnerName = MeshPartners.GetMeshPartnerName(0xFF);
            DimmingCurve = 0;
            // MinLevel still holds its default 0 at this point, and this assignment also sets
            // FadeTimeRate to "0.0".
            FadeTime = 0;
            FailureOutputChannelIndex = 0;
            ShowFailureOutputChannel = false;

            MinLevel = 0;
            MaxLevel = 100;
            // Starts at 100, the same value MaxLevel is given.
            FailureLevel = 100;

            MeshPartnerListItems = [];
            // Each entry's description is its name followed by its id as two hex digits, so id 10
            // gives "Name (0x0A)"; GetList must return at least one entry, because Last below
            // throws on an empty collection.
            MeshPartnerListItems.AddRange(MeshPartners.GetList().Select(x => new MeshPartnerListItem { Id = x.Id, Name = x.Name, Description = $"{x.Name} (0x{x.Id:X2})" }));
            // The default selection is the last list entry.
            MeshPartnerSelectedItem = MeshPartnerListItems.Last();

            // Replaces the false set above, so the BLE debug mode flag decides whether the failure
            // output channel is shown and written.
            ShowFailureOutputChannel = setting.EnabledBLEDebugModeFunction;
        }

        /// <summary>
        /// パラメータを取得する。
        /// </summary>
        /// <returns>パラメータ</returns>
        public List<ParamItemType> GetParams()
        {
            // props holds the values to write and propReports the human-readable lines, added in
            // pairs per setting.
            List<PropJsonType> props = [];
            List<PropReportItemType> propReports = [];

            // <- mesh_partner ->
            props.Add(new()
            {
                propName = "mesh_partner",
                value = Convert.ToInt32(MeshPartnerSelectedItem?.Id ?? MeshPartnerListItems.Last().Id)
            });

            // With no selection, the written id falls back to the last list entry while the report
            // shows "Unknown".
            propReports.Add(new()
            {
                name = "Mesh Partner",
                value = MeshPartnerSelectedItem?.Description ?? "Unknown"
            });

            // <- fade_time ->
            props.Add(new()
            {
                propName = "fade_time",
                value = Convert.ToInt32(FadeTime)
            });

            // Convert.ToInt32 turns a null nullable into 0, so a null FadeTime is written and
            // reported as 0; the report shows the raw tenths value, not FadeTimeRate.
            propReports.Add(new()
            {
                name = "Fade Time",
                value = Convert.ToInt32(FadeTime).ToString()
            });

            // <- dimming_curve ->
            props.Add(new()
            {
                propName = "dimming_curve",
                value = Convert.ToInt32(DimmingCurve)
            });

            propReports.Add(new()
            {
                name = "Dimming Curve",
                value = Convert.ToInt32(DimmingCurve).ToString()
            });

            // <- failure_level ->
            props.Add(new()
            {
                propName = "failure_level",
                value = Convert.ToInt32(FailureLevel)
            });

            // A null FailureLevel is likewise written and reported as 0.
            propReports.Add(new()
            {
                name = "Failure Level",
                value = Convert.ToInt32(FailureLevel).ToString()
            });

            // The failure output channel is written only in debug mode, and it never gets a report
            // line.
            if (ShowFailureOutputChannel)
            {
                props.Add(new()
                {
                    propName = "failure_output_channel",
                    value = Convert.ToInt32(FailureOutputChannelIndex)
                });
            }

            // Returns a one-element list holding the dimming block, built under the default
            // section with the "Dimming Setting" label.
            return
            [
                Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME, "Dimming Setting", SectionNames.SECTION_DEFAULT, props, propReports)
            ];
        }

        /// <summary>
        /// パラメータから更新する
        /// </summary>
        /// <param name="item">パラメータ</param>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {

            // Each prop is matched by name on its own; unknown names are ignored, and a repeated
            // name lets the later value win.
            item.props.ForEach(prop =>
            {
                if (prop.name == "mesh_partner")
                {
                    // The raw id is kept even when no list entry matches; only the selection falls
                    // back to the last entry.
                    MeshPartnerId = (int)prop.value;
                    MeshPartnerName = MeshPartners.GetMeshPartnerName(MeshPartnerId);
                    var selector = MeshPartnerListItems.FirstOrDefault(x => x.Id == MeshPartnerId);
                    if (selector != null)
                    {
                        MeshPartnerSelectedItem = selector;
                    }
                    else
                    {
                        MeshPartnerSelectedItem = MeshPartnerListItems.Last();
                    }
                }

                if (prop.name == "fade_time")
                {
                    // Goes through the FadeTime setter, so FadeTimeRate is refreshed as well.
                    FadeTime = (int)prop.value;
                }

                if (prop.name == "dimming_curve")
                {
                    // Values above 1, such as 2, reset the curve to 0; any other value is cast
                    // unchanged.
                    if (prop.value > 0x01)
                    {
                        DimmingCurve = 0;
                    }
                    else
                    {
                        DimmingCurve = (int)prop.value;
                    }
                }

                if (prop.name == "failure_level")
                {
                    FailureLevel = (int)prop.value;
                }

                if (prop.name == "failure_output_channel")
                {
                    // Both 0xFF and 0 map to index 0; any other value is used directly as the
                    // index.
                    if (prop.value == 0x00FF || prop.value == 0)
                    {
                        FailureOutputChannelIndex = 0;
                    }
                    else
                    {
                        FailureOutputChannelIndex = (int)prop.value;
                    }
                }

            });
        }

        /// <summary>
        /// Accepts every state; no field is checked.
        /// </summary>
        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }
    }
}
