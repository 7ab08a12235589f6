/*
 * Models one entry of a DALI device tree, such as a root, a group or a single device, with
 * reactive display properties and child nodes. The static sender turns a node into a DALI address
 * and issues a one-time command through the shared DALIDevice instance. When no usable address
 * applies, it falls back to a broadcast.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Bitmap = Avalonia.Media.Imaging.Bitmap;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI;

public class DeviceNode : ViewModelBase, ICloneable
{
    [Reactive] public string Title { set; get; }
    [Reactive] public bool IsRoot { set; get; }
    [Reactive] public Bitmap Icon { set; get; }
    [Reactive] public int GroupID { set; get; } = -1;
    [Reactive] public int ShortAddress { set; get; } = -1;
    [Reactive] public DeviceNode ParentNode { set; get; }
    [Reactive] public DaliDevType DevType { set; get; }
    [Reactive] public int DeviceCount { set; get; }
    public ObservableCollection<DeviceNode> SubNodes { set; get; } = new();

    public object Clone()
    {
        // Sub nodes are cloned recursively into a new collection; IsRoot and ParentNode keep their
        // defaults on the copy.
        return new DeviceNode
        {
            Title = Title,
            Icon = Icon,
            GroupID = GroupID,
            ShortAddress = ShortAddress,
            DevType = DevType,
            DeviceCount = DeviceCount,
            SubNodes = new ObservableCollection<DeviceNode>(SubNodes.Select(x => (DeviceNode)x.Clone()).ToList())
        };
    }

    public static async Task<DALISendDataResponse> SenOneTimeCommandByNode(DeviceNode node, byte cmd)
    {
        if (node != null)
        {
            // The group address takes precedence over the short address: a node with GroupID 3 and
            // ShortAddress 5 sends to group 3. Convert.ToByte throws if the computed address falls
            // outside 0 to 255.
            if ((node.IsRoot == false) && (node.GroupID != -1))
            {
                var cmdData = new[] { Convert.ToByte(DaliAddress.GetDaliAddressByType(node.GroupID, DaliAddressType.GROUP)), cmd };
                var ret = await DALIDevice.Instance.SendData(cmdData, DaliCommand.CommandRepeatOptions.ONE_TIME);
                return ret;
            }

            if ((node.IsRoot == false) && (node.ShortAddress != -1))
            {
                var cmdData = new[] { Convert.ToByte(DaliAddress.GetDaliAddressByType(node.ShortAddress)), cmd };
                var ret = await DALIDevice.Instance.SendData(cmdData, DaliCommand.CommandRepeatOptions.ONE_TIME);
                return ret;
            }
        }

        // This is reached for a null node, a root node, or a node whose GroupID and ShortAddress
        // are both -1.
        var broadcastResult = await DALIDevice.Instance.SendBroadcast(cmd);
        return broadcastResult;
    }

    public async Task<DALISendDataResponse> SendOneTimeCommand(byte cmd)
    {
        return await SenOneTimeCommandByNode(this, cmd);
    }
}
