/*
 * Runs each MP02Sdk job against Mp02Simulator.Current, one shared programmer and tag state, so the
 * class sits in the "MP02" collection and every test starts and ends with Reset. The constructor
 * subscribes to both error events before connecting. Command error messages are collected in order
 * and communication errors are counted, so each test can assert exactly which refusals happened.
 * xUnit builds a new instance for each test, so the list and the counter start empty.
 */
using HidApi.Simulation;
using MP02Iso15693;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>The MP02 SDK's jobs against the simulated MP02 programmer and its tag.</summary>
[Collection("MP02")]
public class MP02SdkTests : IDisposable
{
    /// <summary>
    /// The UID that inventory reports for the tag; block, lock and state commands are addressed to
    /// it.
    /// </summary>
    private static readonly byte[] Uid = [0x55, 0x44, 0x33, 0x22, 0x11, 0x24, 0x02, 0xE0];
    private readonly MP02Sdk _sdk = new();
    private readonly List<string> _commandErrors = new();
    private int _communicationErrors;

    public MP02SdkTests()
    {
        Mp02Simulator.Current.Reset();
        _sdk.CommandErrorOccurred += (_, e) => _commandErrors.Add(e.Message);
        _sdk.CommunicationErrorOccurred += (_, _) => _communicationErrors++;
        Assert.True(_sdk.Connect());
    }

    public void Dispose()
    {
        Mp02Simulator.Current.Reset();
        // Restores antenna flag 0x01 after tests that switch the SDK to 0x03.
        _sdk.SetTopOrFront(0x01);
    }

    [Fact]
    public void Inventory_finds_the_tag_and_raises_the_data_events()
    {
        byte[]? sent = null, received = null;
        _sdk.DataSent += d => sent = d;
        _sdk.DataReceived += d => received = d;

        Assert.True(_sdk.IsConnected);
        var tag = Assert.Single(_sdk.Inventory());

        Assert.Equal(Uid, tag.UID);
        // The expected frame is the inventory request written by the SDK; the reply is checked
        // only for its 64-byte length.
        Assert.Equal(new byte[] { 0xAA, 0x15, 0x01, 0x03, 0x00, 0x01, 0x00, 0x00, 0x08 }, sent);
        Assert.Equal(64, received!.Length);
    }

    [Fact]
    public void Blocks_written_are_read_back_single_and_multiple()
    {
        Assert.True(_sdk.WriteSingleBlock(Uid, 2, [0x11, 0x22, 0x33, 0x44]));
        var single = _sdk.ReadSingleBlock(Uid, 2)!;
        Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, single.Data);
        Assert.False(single.IsLocked);

        byte[] data = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12];
        // Three blocks from block 200 take 12 bytes, which is 4 bytes per block, the same size as
        // the single-block write.
        Assert.True(_sdk.WriteMultipleBlocks(Uid, 200, 3, data));
        Assert.Equal(data, _sdk.ReadMultipleBlocks(Uid, 200, 3)!.Data);
        Assert.Empty(_commandErrors);
    }

    [Fact]
    public void Reading_past_the_last_block_is_refused_with_its_error_code()
    {
        // Starting at 254, three blocks run past the tag's end. The result is still non-null with
        // empty Data, and the error event reports BlockNotAvailable by its enum name.
        Assert.Empty(_sdk.ReadMultipleBlocks(Uid, 254, 3)!.Data);
        Assert.Equal([nameof(ErrorCode.BlockNotAvailable)], _commandErrors);
    }

    [Fact]
    public void A_locked_block_refuses_writes()
    {
        Assert.True(_sdk.LockBlock(Uid, 3));
        Assert.True(_sdk.ReadSingleBlock(Uid, 3)!.IsLocked);
        Assert.False(_sdk.WriteSingleBlock(Uid, 3, [1, 2, 3, 4]));
        Assert.False(_sdk.LockBlock(Uid, 3));
        // Errors come in call order: the refused write gives BlockLocked, then the second lock
        // gives BlockAlreadyLocked.
        Assert.Equal([nameof(ErrorCode.BlockLocked), nameof(ErrorCode.BlockAlreadyLocked)], _commandErrors);
    }

    [Fact]
    public void Afi_is_written_until_locked()
    {
        Assert.True(_sdk.WriteAfi(Uid, 0x07));
        Assert.True(_sdk.LockAfi(Uid));
        Assert.False(_sdk.WriteAfi(Uid, 0x08));
        // A locked AFI refuses writes with the same BlockLocked code as a locked block.
        Assert.Equal([nameof(ErrorCode.BlockLocked)], _commandErrors);
    }

    [Fact]
    public void A_quiet_tag_leaves_the_inventory_until_selected_or_reset()
    {
        Assert.True(_sdk.StayQuiet(Uid));
        Assert.Empty(_sdk.Inventory());
        Assert.True(_sdk.Select(Uid));
        Assert.Single(_sdk.Inventory());

        Assert.True(_sdk.StayQuiet(Uid));
        Assert.True(_sdk.ResetToReady(Uid));
        Assert.Single(_sdk.Inventory());
    }

    [Fact]
    public void The_antenna_flag_chooses_where_the_tag_is_looked_for()
    {
        Mp02Simulator.Current.TagAntenna = 0x01;
        _sdk.SetTopOrFront(0x03);
        Assert.Empty(_sdk.Inventory());
        _sdk.SetTopOrFront(0x01);
        Assert.Single(_sdk.Inventory());
    }

    [Fact]
    public void Transparent_command_reports_the_tag_status()
    {
        // Present password 0 (still all zero) to this tag, then to another UID.
        byte[] present = [0x22, 0xB3, 0x02, .. Uid, 0x00, 0, 0, 0, 0, 0, 0, 0, 0];
        Assert.True(_sdk.TransparentCommand(present));
        // Index 3 is the first UID byte, after the three leading command bytes, so flipping it
        // addresses a UID the tag does not have and the command fails.
        present[3] ^= 0xFF;
        Assert.False(_sdk.TransparentCommand(present));
    }

    [Fact]
    public void Without_device_or_tag_the_errors_are_reported()
    {
        Mp02Simulator.Current.TagPresent = false;
        Assert.Empty(_sdk.Inventory());
        Assert.Empty(_sdk.ReadSingleBlock(Uid, 0)!.Data);
        // Without a tag, the inventory and the block read each add one command error.
        Assert.Equal(2, _commandErrors.Count);

        Mp02Simulator.Current.Plugged = false;
        Assert.Empty(_sdk.Inventory());
        // Once unplugged, the same inventory yields one communication error and reconnecting
        // fails.
        Assert.Equal(1, _communicationErrors);
        Assert.False(_sdk.Connect());
        Assert.False(_sdk.IsConnected);
    }
}
