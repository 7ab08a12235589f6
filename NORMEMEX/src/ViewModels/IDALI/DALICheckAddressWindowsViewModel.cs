/*
 * Drives a dialog that sends a two-step DALI sequence to the selected node and then checks the
 * result on the bus. ConfirmCommand picks a target from CurrentNode (a group, a single short
 * address, or broadcast). It calls Send102DTR0Cmd once with targetAddr, then sends command 128 to
 * that target with repeat. After a one-second wait it verifies the result: a broadcast needs an
 * empty search result, a single address must no longer answer a presence query, and a group must
 * appear on no found device. CheckTips, its colour pair and isWorking report progress and outcome.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Settings;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI;

public class DALICheckAddressWindowsViewModel : ViewModelBase
{
    public ReactiveCommand<Unit, Unit> ConfirmCommand { get; set; }

    private Window _window { get; set; }
    /// <summary>
    /// True from the start of ConfirmCommand until it reaches an outcome branch; every success and
    /// failure path sets it back to false.
    /// </summary>
    [Reactive] public bool isWorking { get; set; } = false;
    [Reactive] public string CheckTips { get; set; }
    [Reactive] public string Title { get; set; }

    /// <summary>
    /// Text and background colours as hex strings; each background reuses the text colour's RGB
    /// with a 33 alpha prefix, e.g. #ED6F21 text on #33ED6F21.
    /// </summary>
    [Reactive] public string TipsColor { get; set; }
    [Reactive] public string TipsBgColor { get; set; }

    /// <summary>
    /// Read by ConfirmCommand at the start and again during verification; null or a root node
    /// selects the broadcast path.
    /// </summary>
    public DeviceNode CurrentNode { get; set; }
    
    public void SetWindow(Window wnd)
    {
        _window = wnd;
    }

    public DALICheckAddressWindowsViewModel()
    {
        CheckTips = "Press Reset to Start";
        Title = String.Empty;
        TipsColor = "#999";
        TipsBgColor = "#EEE";
        ConfirmCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            CheckTips = "Deleting...";
            TipsBgColor = "#33ED6F21";
            TipsColor = "#ED6F21";

            isWorking = true;
            DeviceNode node = CurrentNode;
            const byte cmd = 128;
            const byte targetAddr = 0xFF;
            // These flags record which target was addressed, so the check after the delay can pick
            // the matching verification.
            bool ret = false;
            bool isBroadcast = false;
            bool isGroup = false;
            bool isSingle = false;
            if (node != null)
            {
                // Group takes precedence over short address: a non-root node with GroupID 3 and
                // ShortAddress 5 is handled as group 3. A value of -1 means the field is not set.
                if (!node.IsRoot && node.GroupID!=-1)
                {
                    // Both sends are awaited before their results are combined, so the command
                    // still goes out even when the DTR0 step reports failure.
                    var retDtr0 = (await DALIManager.Send102DTR0Cmd(targetAddr,DaliCommand.CommandRepeatOptions.ONE_TIME)).success;
                    bool cmdRet =
                        await DALIManager.SendDataWithoutAnswer((byte)node.GroupID, cmd, DaliAddressType.GROUP,
                            DaliCommand.CommandRepeatOptions.REPEAT);
                    isGroup = true;

                    ret = retDtr0 && cmdRet;

                }
                else if ((!node.IsRoot && node.ShortAddress!=-1))
                {
                    var retDtr0 = (await DALIManager.Send102DTR0Cmd(targetAddr,DaliCommand.CommandRepeatOptions.ONE_TIME)).success;
                    bool cmdRet =
                        await DALIManager.SendDataWithoutAnswer((byte)node.ShortAddress, cmd, DaliAddressType.SHORT_ADDRESS,
                            DaliCommand.CommandRepeatOptions.REPEAT);
                    isSingle = true;
                    ret = retDtr0 && cmdRet;
                }
                else
                {
                    // Reached for a root node, or for a non-root node whose GroupID and
                    // ShortAddress are both -1.
                    isBroadcast = true;
                    var retDtr0 = (await DALIManager.Send102DTR0Cmd(targetAddr,DaliCommand.CommandRepeatOptions.ONE_TIME)).success;
                    bool cmdRet = await DALIManager.SendDataWithoutAnswer(0xFF, cmd, DaliAddressType.ALL,
                        DaliCommand.CommandRepeatOptions.REPEAT);
                    ret = retDtr0 && cmdRet;
                }
            }
            else
            {
                isBroadcast = true;
                var retDtr0 = (await DALIManager.Send102DTR0Cmd(targetAddr,DaliCommand.CommandRepeatOptions.ONE_TIME)).success;
                bool cmdRet = await DALIManager.SendDataWithoutAnswer(0xFF, cmd, DaliAddressType.ALL,
                    DaliCommand.CommandRepeatOptions.REPEAT);
                ret = retDtr0 && cmdRet;
            }

            if (ret)
            {
                CheckTips = "Checking....";
                TipsBgColor = "#33ED6F21";
                TipsColor = "#ED6F21";
            }
            else
            {
                // A failed send ends the run here, with no delay and no verification.
                CheckTips = "Delete Failure";
                TipsBgColor = "#33E84026";
                TipsColor = "#E84026";
                isWorking = false;
                return;
            }

            // Pauses one second between sending and verifying.
            await Task.Delay(1000);
            if (isBroadcast)
            {
                // The progress callback only rewrites CheckTips with the short address being
                // checked; its other arguments are ignored.
                var nodes = await DALIManager.ExtensionSearchDevices((tips, f, shortAddr,  valid) =>
                {
                    CheckTips = $"Checking... A({shortAddr})";
                }, false, true);
                // A null result counts as a failed search, which is distinct from an empty list.
                if (nodes == null)
                {
                    CheckTips = "Delete Failure";
                    TipsBgColor = "#33E84026";
                    TipsColor = "#E84026";
                    isWorking = false;
                    return;
                }

                // Success here requires that the search finds no device at all.
                if (nodes.Count == 0)
                {
                    CheckTips = "Delete All DALI Addresses Completed";
                    TipsBgColor = "#3352C41A";
                    TipsColor = "#52C41A";
                    isWorking = false;
                }
                else
                {
                    CheckTips = "Delete Failure";
                    TipsBgColor = "#33E84026";
                    TipsColor = "#E84026";
                    isWorking = false;
                    return;
                }
            }
            else if (isSingle)
            {
                // Success is a false result from the presence query for the node's short address;
                // true means something still answers there.
                var retCheck=await DALIManager.TestQueryControlGearPresent((byte)CurrentNode.ShortAddress);

                if (!retCheck)
                {
                    CheckTips = $"Delete DALI Address A({CurrentNode.ShortAddress}) Completed";
                    TipsBgColor = "#3352C41A";
                    TipsColor = "#52C41A";
                    isWorking = false;
                }
                else
                {
                    CheckTips = "Delete Failure";
                    TipsBgColor = "#33E84026";
                    TipsColor = "#E84026";
                    isWorking = false;
                }
            }
            else if (isGroup)
            {
                var nodes = await DALIManager.ExtensionSearchDevices((tips, i, shortAddr, valid) =>
                {
                    CheckTips = $"Checking... A({shortAddr})";
                }, false, true);

                if (nodes == null)
                {
                    CheckTips = "Delete Failure";
                    TipsBgColor = "#33E84026";
                    TipsColor = "#E84026";
                    isWorking = false;
                    return;
                }

                // Fails if any found device still lists the node's GroupID; for example, GroupID 2
                // with a device reporting groups {0, 2} gives failure.
                bool haveGroup = false;
                foreach (DALINode i in nodes)
                {
                    if (i.GroupIDs.Contains(CurrentNode.GroupID))
                    {
                        haveGroup = true;
                    }
                }

                if (!haveGroup)
                {
                    CheckTips = $"Delete Group({CurrentNode.GroupID})'s DALI Address Completed";
                    TipsBgColor = "#3352C41A";
                    TipsColor = "#52C41A";
                    isWorking = false;
                }
                else
                {
                    CheckTips = "Delete Failure";
                    TipsBgColor = "#33E84026";
                    TipsColor = "#E84026";
                    isWorking = false;
                }
            }
        });
    }
}
