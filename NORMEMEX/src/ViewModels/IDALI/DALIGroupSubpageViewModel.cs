/*
 * Fills the group subpage with sixteen group entries numbered 0 through 15. Each entry carries its
 * number twice, as display text in Index and as an integer in IndexNo.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIGroupSubpageViewModel : ViewModelBase
    {
        public ObservableCollection<GroupSettingVideModel> GroupModels { get; set; } = new();

        public DALIGroupSubpageViewModel()
        {
            for (int i = 0; i < 16; i++)
            {
                var item = new GroupSettingVideModel()
                {
                    Index = i.ToString(),
                    IndexNo = i,
                };

                GroupModels.Add(item);
            }
        }
    }
}
