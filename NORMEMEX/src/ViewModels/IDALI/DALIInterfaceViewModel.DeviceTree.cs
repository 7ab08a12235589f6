/*
 * Adds DALI devices to two parallel device trees, the main tree and the addressing tree, and opens
 * the addressing dialog that shares this view model. Each tree's first root is expected to hold
 * one group node per group ID, and a device goes under every group it belongs to, or directly
 * under the root when it has none. Opening the dialog first empties the addressing tree's root, so
 * devices added afterwards start from a blank list.
 */
using Avalonia.Controls;
using Avalonia.Media;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.View;
using NORMEMEX.View.IDALI;
using NORMEMEX.ViewModels.Controls.Models;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;
using static NORMEMEX.Common.Devices.DALI.DALIManager;

namespace NORMEMEX.ViewModels.IDALI
{
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        /// <summary>
        /// Builds a display node from a DALINode and adds that same node instance to both trees, so
        /// the two views share each entry rather than holding copies.
        /// </summary>
        private void AddDeviceNode(DALINode item)
        {
            if (item.GroupIDs.Count > 0)
            {
                // One separate DeviceNode is built per group, so a device in three groups appears
                // three times in each tree, once under each group.
                item.GroupIDs.ForEach(group =>
                {
                    DeviceNode _subitem = new DeviceNode()
                    {
                        Title = item.DeviceName,
                        ShortAddress = item.ShortAddress,
                        DevType = item.DevType,
                    };

                    //icon
                    if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR)
                    {
                        _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_dt8.png"));
                    }
                    else if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.LED_LAMP)
                    {
                        _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_led.png"));
                    }
                    else if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY)
                    {
                        _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_dt1.png"));
                    }
                    else
                    {
                        _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_unknown.png"));
                    }

                    // First with a predicate throws InvalidOperationException when no group node
                    // has this ID, so both trees must already contain a node for every group the
                    // device lists.
                    DeviceNode node = DeviceNodes.First().SubNodes.First(x => x.GroupID == group);
                    DeviceNode addressingNode = AddressingDeviceNodes.First().SubNodes.First(y => y.GroupID == group);

                    if (node != null)
                    {
                        // ParentNode is a new object carrying only the group ID and IsRoot false,
                        // not the group node the item is added to.
                        _subitem.ParentNode = new DeviceNode()
                        {
                            IsRoot = false,
                            GroupID = group
                        };

                        node.SubNodes.Add(_subitem);
                        addressingNode.SubNodes.Add(_subitem);
                    }
                });
            }
            else
            {
                // A device with no groups hangs directly off the root, marked by a parent whose
                // IsRoot is true.
                DeviceNode _subitem = new DeviceNode()
                {
                    Title = item.DeviceName,
                    ShortAddress = item.ShortAddress,
                    DevType = item.DevType,
                    ParentNode = new DeviceNode() { IsRoot = true }
                };
                //icon
                if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR)
                {
                    _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_dt8.png"));
                }
                else if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.LED_LAMP)
                {
                    _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_led.png"));
                }
                else if (item.DevType.TypeID == DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY)
                {
                    _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_dt1.png"));
                }
                else
                {
                    _subitem.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_unknown.png"));
                }
                DeviceNodes.First().SubNodes.Add(_subitem);
                AddressingDeviceNodes.First().SubNodes.Add(_subitem);
            }
        }

        /// <summary>
        /// Resets the addressing list and tips, then waits until the modal dialog closes.
        /// </summary>
        private async Task ShowAddressingWindowAsync()
        {
            DALIAddressingWindow setWnd = new DALIAddressingWindow()
            {
                DataContext = this,
            };
            AddressingDeviceNodes.First().SubNodes.Clear();
            AddressingTips = string.Empty;
            // Awaiting ShowDialog keeps the dialog modal to _MainWindow and returns only after it
            // is closed.
            await setWnd.ShowDialog(_MainWindow);
        }

    }
}
