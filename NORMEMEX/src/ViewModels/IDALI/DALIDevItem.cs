/*
 * Bindable description of one DALI device: short address, device type, member group IDs and a
 * scene ID; GroupIDs starts as an empty list.
 */
using System.Collections.Generic;
using NORMEMEX.Common.Devices.DALI;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI;

public class DALIDevItem : ViewModelBase
{
    [Reactive] public int ShortAddress { get; set; }

    [Reactive] public DaliDevType DevType { get; set; }

    [Reactive] public List<int> GroupIDs { get; set; }
    [Reactive] public int SceneID { get; set; }

    public DALIDevItem()
    {
        GroupIDs = new List<int>();
    }
}
