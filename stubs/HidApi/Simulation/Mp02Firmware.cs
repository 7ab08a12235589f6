// Stand-in: the simulated MP02's own firmware: ping, version and the block-wise update.
namespace HidApi.Simulation;

/// <summary>
/// Request [flags, opcode, params]. PING 11 → [00 12]; INIT 13 → [00 14 major minor]; update
/// steps 21 init, 23 block start, 24 block upload, 22 confirm → signal [00 1A status]
/// (00 ok, FF fragments failed, 55 block/image failed, AA error); 25 fragment: no reply.
/// Each step's last parameter is chk8 (low byte of CRC-32 over [len, 0, opcode, params]).
/// A confirm naming a driver type and subtype after the image CRC-32 is a two-wire driver's
/// image: the driver on the port of that type and subtype takes its version; else the MP02 does.
/// </summary>
internal sealed class Mp02Firmware
{
    private const byte Ping = 0x11, Init = 0x13, FwInit = 21, FwConfirm = 22, BlockStart = 23, BlockUpload = 24, Fragment = 25, Signal = 26;
    private const byte Ok = 0x00, FragmentsFailed = 0xFF, BlockFailed = 0x55, Failed = 0xAA;
    private byte _major = 3, _minor = 9;
    private (byte Major, byte Minor, int Blocks)? _update;
    private readonly Dictionary<int, byte[]> _blocks = new();
    private int _blockIndex = -1, _blockSize;
    private readonly List<byte> _fragments = new();
    private readonly DriverModel _driver;

    public Mp02Firmware(DriverModel driver) => _driver = driver;

    public byte[]? Handle(byte[] body)
    {
        var p = body.AsSpan(2);
        switch (body[1])
        {
            case Ping: return [0x00, 0x12];
            case Init: return [0x00, 0x14, _major, _minor];
            case Fragment:
                if (_blockIndex >= 0) _fragments.AddRange(p);
                return null;
            case FwInit or FwConfirm or BlockStart or BlockUpload: return [0x00, Signal, Step(body[1], p)];
            default: return null;
        }
    }

    private byte Step(byte op, ReadOnlySpan<byte> p)
    {
        int n = op == FwInit ? 4 : op == FwConfirm && p.Length == 15 ? 14 : 12;
        if (p.Length != n + 1 || (byte)Crc.Crc32([(byte)(n + 3), 0, op, .. p[..n]]) != p[n]) return Failed;
        if (op == FwInit)
        {
            _update = (p[0], p[1], p[2] | p[3] << 8);
            _blockIndex = -1;
            _fragments.Clear();
            _blocks.Clear();
            return Ok;
        }
        if (_update is not { } u) return Failed;
        int index = p[4] | p[5] << 8, size = p[6] | p[7] << 8;
        switch (op)
        {
            case BlockStart:
                if (index >= u.Blocks || size is 0 or > 240) return Failed;
                (_blockIndex, _blockSize) = (index, size);
                _fragments.Clear();
                return Ok;
            case BlockUpload:
                if (index != _blockIndex || size != _blockSize) return Failed;
                if (_fragments.Count != size) return FragmentsFailed;
                if (Crc.Crc32(_fragments.ToArray()) != LittleEndian(p[8..12])) return BlockFailed;
                _blocks[index] = _fragments.ToArray();
                _blockIndex = -1;
                return Ok;
            default: // confirm: major minor blocks(2) length(4) crc32(4) [type subtype]
                if (p[0] != u.Major || p[1] != u.Minor || (p[2] | p[3] << 8) != u.Blocks) return Failed;
                var image = Enumerable.Range(0, u.Blocks).SelectMany(i => _blocks.GetValueOrDefault(i, [])).ToArray();
                if (_blocks.Count != u.Blocks || image.Length != LittleEndian(p[4..8]) || Crc.Crc32(image) != LittleEndian(p[8..12]))
                    return BlockFailed;
                if (n == 14) _driver.Flash(p[12], p[13], u.Major, u.Minor);
                else (_major, _minor) = (u.Major, u.Minor);
                _update = null;
                return Ok;
        }
    }

    private static uint LittleEndian(ReadOnlySpan<byte> b) => (uint)(b[0] | b[1] << 8 | b[2] << 16 | b[3] << 24);
}
