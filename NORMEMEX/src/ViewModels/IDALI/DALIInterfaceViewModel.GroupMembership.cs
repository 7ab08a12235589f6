/*
 * Toggles the selected DALI device's membership in one group and then mirrors the change in the
 * device tree. The device is added or removed with a single group command, sent with repeat, to
 * its short address. The group models' Selected flags and the tree under the first root node are
 * updated only after the send succeeds. The tree keeps one copy of a device under each group it
 * belongs to, and ungrouped devices sit directly under the root. The device count is recomputed at
 * the end.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Utils;
using NORMEMEX.Helpers;
using NORMEMEX.Views;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using MsBox.Avalonia.Enums;
using OxyPlot;
using OxyPlot.Series;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using SkiaSharp;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
{
    private async Task Add_Or_Remove_Group(string index)
    {
        // A node with short address -1 cannot be addressed, so nothing is sent; only the device
        // count is recomputed.
        if (this.SelectedNode != null && this.SelectedNode.ShortAddress != -1)
        {
            byte shortAddr = (byte)this.SelectedNode.ShortAddress;
            // Group commands are consecutive per group, so the command byte is the group-0 command
            // plus groupId; for example, group 3 gives ADD_TO_GROUP_0 + 3.
            int commandNumber = (int)DaliGearCommands.ADD_TO_GROUP_0;
            int commandNumber1 = (int)DaliGearCommands.REMOVE_FROM_GROUP_0;
            int groupId = int.Parse(index);
            var group = this.GroupSubpageViewModel.GroupModels[groupId];

            // A selected group model means the device is currently in that group, so this branch
            // removes it.
            if (group.Selected)
            {
                // 删除该灯具分组
                var result = await DALIManager.SendDataWithoutAnswer(shortAddr, (byte)(commandNumber1 + groupId), DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                // Returning here leaves the models and tree untouched and also skips
                // CalculateDeviceCount.
                if (!result)
                {
                    await this.SendDataFailureAsync();
                    return;
                }

                group.Selected = false;
                group.Update(false);

                // 移除灯具Node
                if (this.SelectedNode.ParentNode.GroupID != groupId)
                {
                    // The selection is a copy under some other group or under the root, so only
                    // this group's copy, found by short address, is dropped and the selection is
                    // kept.
                    var node = this.DeviceNodes.First()
                        .SubNodes.First(x => x.GroupID == groupId)
                        .SubNodes.First(x => x.ShortAddress == shortAddr);

                    this.DeviceNodes.First().SubNodes.First(x => x.GroupID == groupId).SubNodes.Remove(node);

                    node = null;
                }
                else
                {
                    // Selected was already cleared for this group, so this finds a different group
                    // the device still belongs to.
                    var anotherGroup = this.GroupSubpageViewModel.GroupModels.FirstOrDefault(x => x.Selected);

                    // The clone is taken before the selected node is detached; it is used only if
                    // the device ends up ungrouped.
                    var node = (DeviceNode)this.SelectedNode.Clone();
                    this.DeviceNodes.First().SubNodes.First(x => x.GroupID == groupId).SubNodes.Remove(this.SelectedNode);

                    
                    // The device keeps a copy under the other group, so the selection moves to
                    // that copy and no root entry is added.
                    if (anotherGroup != null)
                    {
                        // Select another group 
                        this.SelectedNode = this.DeviceNodes.First().SubNodes.First(x => x.GroupID == int.Parse(anotherGroup.Index))
                            .SubNodes.First(x => x.ShortAddress == shortAddr);
                    }
                    else
                    {
                        // A root parent with GroupID -1 marks the entry as ungrouped, which the
                        // add branch later checks.
                        node.ParentNode = new DeviceNode() { IsRoot = true, GroupID = -1 };
                        this.DeviceNodes.First().SubNodes.Add(node);

                        this.SelectedNode =
                            this.DeviceNodes.First().SubNodes.First(x => x.ShortAddress == shortAddr);
                    }
                    
                    node = null;

                }

                await UIHelper.ShowDialogAsyncInUI("Tips", $"Remove from Group {groupId} successfully!",
                    this._MainWindow);
            }

            else
            {
                var result = await DALIManager.SendDataWithoutAnswer(shortAddr, (byte)(commandNumber + int.Parse(index)),
                    DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);

                if (!result)
                {
                    await this.SendDataFailureAsync();
                    return;
                }

                group.Selected = true;
                group.Update(true);

                // 添加灯具Node
                var model = this.DeviceNodes.First().SubNodes.FirstOrDefault(x => x.GroupID == groupId);

                if (model == null)
                {
                    var node = new DeviceNode()
                    {
                        IsRoot = false,
                        GroupID = groupId,
                        Title = $"Group {groupId}",
                        Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_group.png"))
                    };

                    // A clone is added rather than the node being moved, because the device may
                    // stay listed under other groups.
                    var child = (DeviceNode)this.SelectedNode.Clone();
                    child.ParentNode = new DeviceNode() { IsRoot = false, GroupID = groupId };

                    node.SubNodes.Add(child);
                    this.DeviceNodes.First().SubNodes.Add(node);

                    // Only an ungrouped root entry is replaced; if the device was already in
                    // another group, the current selection stays.
                    if (this.SelectedNode.ParentNode.GroupID == -1)
                    {
                        this.DeviceNodes.First().SubNodes.Remove(this.SelectedNode);

                        this.SelectedNode =
                            this.DeviceNodes.First().SubNodes.First(x => x.GroupID == groupId).SubNodes.First(x => x.ShortAddress == shortAddr);
                    }

                    node = null;
                    child = null;
                }
                else
                {
                    var node = (DeviceNode)this.SelectedNode.Clone();
                    node.ParentNode = new DeviceNode() { IsRoot = false, GroupID = groupId };


                    model.SubNodes.Add(node);

                    // Root-level entries have a parent with IsRoot set, so this moves an ungrouped
                    // device out of the root into the group.
                    if (this.SelectedNode.ParentNode.IsRoot)
                    {
                        this.DeviceNodes.First().SubNodes.Remove(this.SelectedNode);

                        this.SelectedNode =
                            this.DeviceNodes.First().SubNodes.First(x => x.GroupID == groupId).SubNodes.First(x => x.ShortAddress == shortAddr);
                    }

                    node = null;
                }

                await UIHelper.ShowDialogAsyncInUI("Tips", $"Add to Group {groupId} successfully!",
                    this._MainWindow);
            }
        }

        // This also runs when no addressable node is selected.
        this.CalculateDeviceCount();
    }
}
