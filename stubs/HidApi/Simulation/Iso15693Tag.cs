// Stand-in: the one ISO15693 tag lying on the simulated MP02's antennas.
namespace HidApi.Simulation;

/// <summary>
/// 256 blocks of 4 bytes that keep what is written, block and AFI locks, ready/selected/quiet
/// state, and a plain password model: ST-like (IC code 0x02) and Fudan-like (0x1D) custom
/// commands. The reader's answer to a request [flags, cmd, params] is [status, payload]:
/// status 00 ok, or 01 and an ISO15693 error code (0F when the tag does not answer).
/// </summary>
internal sealed class Iso15693Tag
{
    public const int BlockCount = 256;
    public static readonly byte[] NoAnswer = [0x01, 0x0F];
    private static readonly byte[] Ok = [0x00];

    // UID E0 02 24 11 22 33 44 55, kept least significant byte first as it goes over the air.
    private readonly byte[] _uid = [0x55, 0x44, 0x33, 0x22, 0x11, 0x24, 0x02, 0xE0];
    private readonly byte _dsfid = 0x00;
    private byte _afi;
    private bool _afiLocked;
    private readonly byte[] _memory = new byte[BlockCount * 4];
    private readonly bool[] _locked = new bool[BlockCount];
    private enum State { Ready, Selected, Quiet }
    private State _state;

    // ST-like: four 8-byte passwords (all zero at first), configuration registers, open sessions.
    private readonly byte[][] _stPasswords = [new byte[8], new byte[8], new byte[8], new byte[8]];
    private readonly Dictionary<byte, byte> _stConfig = new();
    private readonly bool[] _stSessions = new bool[4];
    // Fudan-like: 4-byte password at config address E5, first protected block at D4, session.
    private byte[] _fdPassword = new byte[4];
    private int _fdFirstProtected = BlockCount;
    private bool _fdSession;

    private byte IcCode => _uid[6];

    /// <summary>The tag left the field: back to ready, password sessions closed.</summary>
    public void FieldLost()
    {
        _state = State.Ready;
        Array.Clear(_stSessions);
        _fdSession = false;
    }

    public byte[] Handle(byte[] req)
    {
        if (req[0] == 0xFF) return Custom(req.AsSpan(1));
        byte cmd = req[1];
        var p = req.AsSpan(2);
        // The reader sends no UID; a quiet tag still takes the select and reset meant for it.
        if (_state == State.Quiet && cmd is not (0x25 or 0x26)) return NoAnswer;
        switch (cmd)
        {
            case 0x01: return [0x00, _dsfid, .. _uid];
            case 0x02: _state = State.Quiet; return Ok;
            case 0x25: _state = State.Selected; return Ok;
            case 0x26: _state = State.Ready; return Ok;
            case 0x20 when p.Length == 1:
                return [0x00, (byte)(_locked[p[0]] ? 1 : 0), .. _memory.AsSpan(p[0] * 4, 4)];
            case 0x21 when p.Length == 5:
                if (_locked[p[0]] || !Writable(p[0])) return Error(0x12);
                p[1..].CopyTo(_memory.AsSpan(p[0] * 4));
                return Ok;
            case 0x22 when p.Length == 1:
                if (_locked[p[0]]) return Error(0x11);
                _locked[p[0]] = true;
                return Ok;
            case 0x23 when p.Length == 2:
                // Count taken as sent; at most 14 blocks fit a 64-byte report.
                if (p[1] > 14 || p[0] + p[1] > BlockCount) return Error(0x10);
                return [0x00, .. _memory.AsSpan(p[0] * 4, p[1] * 4)];
            case 0x27 when p.Length == 1:
                if (_afiLocked) return Error(0x12);
                _afi = p[0];
                return Ok;
            case 0x28:
                if (_afiLocked) return Error(0x11);
                _afiLocked = true;
                return Ok;
            default: return Error(0x01);
        }
    }

    /// <summary>Raw request: flags, command, IC code, UID (if addressed), parameters.</summary>
    private byte[] Custom(ReadOnlySpan<byte> raw)
    {
        if (raw.Length < 3) return Error(0x02);
        bool addressed = (raw[0] & 0x20) != 0;
        if (raw[2] != IcCode || addressed && (raw.Length < 11 || !raw.Slice(3, 8).SequenceEqual(_uid))
            || !addressed && _state == State.Quiet)
            return NoAnswer;
        var p = raw[(addressed ? 11 : 3)..];
        switch (IcCode, raw[1])
        {
            case (0x02, 0xB3) when p.Length == 9 && p[0] < 4:
                _stSessions[p[0]] = p[1..].SequenceEqual(_stPasswords[p[0]]);
                return _stSessions[p[0]] ? Ok : Error(0x0F);
            case (0x02, 0xB1) when p.Length == 9 && p[0] < 4:
                if (!_stSessions[p[0]]) return Error(0x0F);
                _stPasswords[p[0]] = p[1..].ToArray();
                return Ok;
            case (0x02, 0xA1) when p.Length == 2:
                if (!_stSessions[0]) return Error(0x0F);
                _stConfig[p[0]] = p[1];
                return Ok;
            case (0x1D, 0xC6) when p.Length == 4:
                _fdSession = p.SequenceEqual(_fdPassword);
                return _fdSession ? Ok : Error(0x0F);
            case (0x1D, 0xB1) when p.Length == 5:
                if (p[0] == 0xE5) _fdPassword = p[1..].ToArray();
                if (p[0] == 0xD4) _fdFirstProtected = p[1];
                return Ok;
            default: return Error(0x01);
        }
    }

    /// <summary>
    /// ST-like: register 04 (area 1, the whole memory here) bits 3-2 set = writes need the session
    /// of the password numbered in bits 1-0. Fudan-like: blocks from D4 on need the session.
    /// </summary>
    private bool Writable(int block)
    {
        if (IcCode == 0x1D) return block < _fdFirstProtected || _fdSession;
        byte area1 = _stConfig.GetValueOrDefault((byte)0x04);
        return (area1 & 0x0C) == 0 || (area1 & 0x03) != 0 && _stSessions[area1 & 0x03];
    }

    private static byte[] Error(byte code) => [0x01, code];
}
