/*
 * Edits one start-up time setting and converts it to and from the parameter items used for device
 * configuration and reports. Update reads the start_up_time prop into StartUpTime. GetParams
 * writes it back as a raw integer prop plus a report line in seconds. Validate accepts every
 * value.
 */
using Avalonia.Controls;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using DynamicData;
using DynamicData.Binding;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;
using MsBox.Avalonia.Base;

using static System.Net.Mime.MediaTypeNames;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class StartUpTimeViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {

        private int? _StartUpTime = 0;

        [Reactive] public bool IsSupport { get; set; } 

        public int? StartUpTime
        {
            get { return _StartUpTime; }

            set
            {
                // Clearing the input (null) stores 0. When the value is already 0, it is set to 1
                // and then back to 0, so both changes raise notifications and the emptied bound
                // field shows 0 again.
                if (value == null)
                {
                    if(_StartUpTime == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _StartUpTime, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _StartUpTime, 0);
                    return;
                }


                this.RaiseAndSetIfChanged(ref _StartUpTime, value);

            }

        }

        public List<ParamItemType> GetParams()
        {
            List<PropJsonType> props = new List<PropJsonType>();
            List<PropReportItemType> reportProps = new List<PropReportItemType>();

            props.Add(
                new PropJsonType()
                {
                    propName = "start_up_time",
                    value = Convert.ToInt32(StartUpTime),
                });

            reportProps.Add(
                new PropReportItemType()
                {
                    name = "Start Up Time",
                    value = Convert.ToInt32(StartUpTime) * 0.1 + "s",
                });

            List<ParamItemType> configItems = new List<ParamItemType>()
            {
                 Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_START_UP_TIME_NAME, "Start Up Time", SectionNames.SECTION_DEFAULT, props, reportProps),
            };

            return configItems;
        }

        /// <summary>
        /// isChannel2 is not used. Props with other names are skipped, and if several start_up_time
        /// props appear, the last one wins.
        /// </summary>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            item.props.ForEach(prop =>
            {
                if (prop.name == "start_up_time") StartUpTime = Convert.ToInt32(prop.value);
            });

        }


        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true, Messages = new List<string>() };
        }

    }
}
