/*
 * Reads, edits, writes and checks one NFC memory bank of luminaire data: GTIN, serial number,
 * content format, manufacture year and week, power and voltage ratings, light output, CRI, CCT,
 * distribution type, and two ASCII text fields. Reading decodes each field from the bank's byte
 * arrays into bindable properties, leaving a property unchanged when its source array is null or,
 * for numeric fields, too short. Writing encodes the properties back, keeps each encoded field in
 * a _written field, and sends one packed block. CheckAfterCompleting then reads the bank again and
 * compares each field with those kept bytes, so it depends on Writing having run first on the same
 * instance.
 */
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Config;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02MemoryBank01ViewModel : ViewModelBase, IFunction
{
    /// <summary>
    /// Encoded bytes from the last Writing, one field per bank value; CheckAfterCompleting compares
    /// the read-back bank against these, and they stay null until Writing runs.
    /// </summary>
    private byte[] _writtenGTIN;
    private byte[] _writtenSerialNumber;
    private byte[] _writtenFormatId;
    private byte _writtenYearOfManufacture;
    private byte _writtenWeekOfManufacture;
    private byte[] _writtenInputPower;
    private byte[] _writtenPowerAtMinimumDimLevel;
    private byte[] _writtenMinimumVoltage;
    private byte[] _writtenMaxVoltage;
    private byte[] _writtenLightOutPut;
    private byte _writtenCri;
    private byte[] _writtenCct;
    private byte _writtenDistributionType;
    private byte[] _writtenLuminaireColor;
    private byte[] _writtenLuminaireIdentification;

    public FunctionNames FunctionName => FunctionNames.MemoryBank01;
    public byte? Bit => null;

    [Reactive]
    public bool IsChecked { get; set; }

    [Reactive]
    public bool IsSupport { get; set; } = false;
    public string MapAddress { get; set; } = string.Empty;

    [Reactive]
    public string? MemoryBank01TagTitle { get; set; }

    [Reactive]
    public ulong GTIN { get; set; }

    [Reactive]
    public ulong SerialNumber { get; set; }

    [Reactive]
    public byte ContentFormatID { get; set; }

    [Reactive]
    public int LuminaireYearOfManufacture { get; set; }

    [Reactive]
    public int LuminaireWeekOfManufacture { get; set; }

    [Reactive]
    public int NominalInputPower { get; set; }

    [Reactive]
    public int PowerAtMinimumDimLevel { get; set; }

    [Reactive]
    public int NominalMinACMainsVoltage { get; set; }

    [Reactive]
    public int NominalMaxACMainsVoltage { get; set; }

    [Reactive]
    public int NominalLightOutput { get; set; }

    [Reactive]
    public int CRI { get; set; }

    [Reactive] 
    public int CCT{ get; set; }

    [Reactive]
    public byte LightDistributionType { get; set; }

    [Reactive]
    public string? LuminaireColorContent { get; set; }
    [Reactive]
    public string? LuminaireIdentificationContent { get; set; }

    /// <summary>
    /// Checks fields in packing order and returns the message for the first mismatch only; an empty
    /// string means every field matched.
    /// </summary>
    public string CheckAfterCompleting()
    {
        // A fresh read, not the values from Reading, so the device's stored bytes are what is
        // compared.
        var memoryBank01Response = NFCProtocol.Instance.ReadMemoryBank01();
        if (!CompareArray(memoryBank01Response.ManufactureGTIN!, _writtenGTIN!))
        {
            return "Error in writing the MemoryBank01 (GTIN)";
        }
        if (!CompareArray(memoryBank01Response.ManufactureNumber!, _writtenSerialNumber!))
        {
            return "Error in writing the MemoryBank01 (SerialNumber)";
        }
        if (!CompareArray(memoryBank01Response.FormatId!,_writtenFormatId!))
        {
            return "Error in writing the MemoryBank01 (FormatId)";
        }
        if (!(memoryBank01Response.YearOfManufacture == _writtenYearOfManufacture))
        {
            return "Error in writing the MemoryBank01 (YearOfManufacture)";
        }
        if (!(memoryBank01Response.WeekOfManufacture == _writtenWeekOfManufacture))
        {
            return "Error in writing the MemoryBank01 (WeekOfManufacture)";

        }
        if (!CompareArray(memoryBank01Response.InputPower!, _writtenInputPower!))
        {
            return "Error in writing the MemoryBank01 (InputPower)";
        }
        if (!CompareArray(memoryBank01Response.PowerAtMinimumDimLevel!, _writtenPowerAtMinimumDimLevel!))
        {
            return "Error in writing the MemoryBank01 (PowerAtMinimumDimLevel)";
        }
        if (!CompareArray(memoryBank01Response.MinimumVoltage!, _writtenMinimumVoltage!))
        {
            return "Error in writing the MemoryBank01 (MinimumVoltage)";
        }
        if (!CompareArray(memoryBank01Response.MaxVoltage, _writtenMaxVoltage!))
        {
            return "Error in writing the MemoryBank01 (MaxVoltage)";
        }
        if (!CompareArray(memoryBank01Response.LightOutPut, _writtenLightOutPut))
        {
            return "Error in writing the MemoryBank01 (LightOutPut)";
        }
        if (!(memoryBank01Response.Cri == _writtenCri))
        {
            return "Error in writing the MemoryBank01 (CRI)";
        }
        if (!CompareArray(memoryBank01Response.Cct, _writtenCct!))
        {
            return "Error in writing the MemoryBank01 (CCT)";
        }
        if (!(memoryBank01Response.DistributionType == _writtenDistributionType))
        {
            return "Error in writing the MemoryBank01 (DistributionType)";
        }
        if (!CompareArray(memoryBank01Response.LuminaireColor, _writtenLuminaireColor!))
        {
            return "Error in writing the MemoryBank01 (LuminaireColor)";
        }
        if (!CompareArray(memoryBank01Response.LuminaireIdentification, _writtenLuminaireIdentification!))
        {
            return "Error in writing the MemoryBank01 (LuminaireIdentification)";
        }
        return string.Empty;
    }

    /// <summary>
    /// Two null arrays count as equal, one null as unequal; otherwise equal lengths and matching
    /// bytes at every index are needed.
    /// </summary>
    private bool CompareArray(byte[] a, byte[] b)
    {
        if (a == null || b == null)
            return a == b;
        if (a.Length != b.Length)
            return false;

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
                return false;
        }

        return true;
    }


    public bool Reading(ReadingParameters item)
    {
        var data = NFCProtocol.Instance.ReadMemoryBank01();
        if (data.ManufactureGTIN != null && data.ManufactureGTIN.Length >= 6)
        {
            
            // The six big-endian GTIN bytes go into indices 2 to 7 of an eight-byte buffer so the
            // leading two bytes are zero; reversing makes them little-endian for BitConverter on a
            // little-endian host. For example 00 00 00 00 01 02 gives 0x0102, which is 258.
            byte[] fullBytes = new byte[8];
            Array.Copy(data.ManufactureGTIN, 0, fullBytes, 2, 6);

            
            GTIN = BitConverter.ToUInt64(fullBytes.Reverse().ToArray(), 0);
        }

        if (data.ManufactureNumber != null && data.ManufactureNumber.Length >= 8)
        {
            // Eight bytes big-endian, reversed for BitConverter the same way as the GTIN.
            SerialNumber = BitConverter.ToUInt64(data.ManufactureNumber.Reverse().ToArray(), 0);
        }

        if (data.FormatId != null && data.FormatId.Length >= 2)
        {
            // Only the first of the two format bytes is kept; Writing sends the second as 0x00.
            ContentFormatID = data.FormatId[0];
        }

        // Year and week are single bytes copied as they are.
        LuminaireYearOfManufacture = data.YearOfManufacture;
        LuminaireWeekOfManufacture = data.WeekOfManufacture;

        if (data.InputPower != null && data.InputPower.Length >= 2)
        {
            // Input power and the three fields below are two-byte big-endian signed values: 01 2C
            // becomes 300.
            NominalInputPower = BitConverter.ToInt16(data.InputPower.Reverse().ToArray(), 0);
        }

        if (data.PowerAtMinimumDimLevel != null && data.PowerAtMinimumDimLevel.Length >= 2)
        {
            PowerAtMinimumDimLevel = BitConverter.ToInt16(data.PowerAtMinimumDimLevel.Reverse().ToArray(), 0);
        }

        if (data.MinimumVoltage != null && data.MinimumVoltage.Length >= 2)
        {
            NominalMinACMainsVoltage = BitConverter.ToInt16(data.MinimumVoltage.Reverse().ToArray(), 0);
        }

        if (data.MaxVoltage != null && data.MaxVoltage.Length >= 2)
        {
            NominalMaxACMainsVoltage = BitConverter.ToInt16(data.MaxVoltage.Reverse().ToArray(), 0);
        }

        if (data.LightOutPut != null && data.LightOutPut.Length >= 3)
        {
            // Light output is three bytes with the lowest first, unlike the two-byte fields: 10 27
            // 00 gives 0x002710, which is 10000.
            NominalLightOutput = data.LightOutPut[0] | (data.LightOutPut[1] << 8) | (data.LightOutPut[2] << 16);
        }

        // CRI and distribution type are single bytes copied directly.
        CRI = data.Cri;

        var temp = data.Cct;
        if (temp != null && temp.Length >= 2)
        {
            // CCT is two bytes with the highest first: 0F A0 gives 4000.
            CCT = (temp[0] << 8) | temp[1];
        }

        LightDistributionType = data.DistributionType;

        if (data.LuminaireColor != null)
        {
            // Trailing zero bytes from the fixed-width field are trimmed so the text shows without
            // padding.
            LuminaireColorContent = System.Text.Encoding.ASCII.GetString(data.LuminaireColor).TrimEnd('\0');
        }

        if (data.LuminaireIdentification != null)
        {
            LuminaireIdentificationContent = System.Text.Encoding.ASCII.GetString(data.LuminaireIdentification).TrimEnd('\0');
        }

        return true;
    }

    public ValidationMessage Validate()
    {
        return new ValidationMessage() { IsValid = true };
    }

    public List<ParamItemType> Writing()
    {

        
        // Takes the low 6 bytes of the UInt64 and sends them big-endian, matching what Reading
        // keeps.
        byte[] gtinBytes = BitConverter.GetBytes(GTIN);
        byte[] gtinWritten = new byte[6];
        Array.Copy(gtinBytes, BitConverter.IsLittleEndian ? 0 : 2, gtinWritten, 0, 6);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(gtinWritten);
        }
        // Kept for CheckAfterCompleting and also added to the block below.
        _writtenGTIN = gtinWritten;

        
        byte[] serialBytes = BitConverter.GetBytes(SerialNumber);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(serialBytes);
        }
        _writtenSerialNumber = serialBytes;

        
        _writtenFormatId = new byte[] { ContentFormatID, 0x00 };

        
        // Casts keep only the low byte; a value above 255 is sent modulo 256, for example 300 as
        // 44.
        _writtenYearOfManufacture = (byte)LuminaireYearOfManufacture;
        _writtenWeekOfManufacture = (byte)LuminaireWeekOfManufacture;

        
        // Casting to short keeps the low 16 bits; the bytes are then reversed to big-endian to
        // match how Reading decodes them.
        byte[] inputPowerBytes = BitConverter.GetBytes((short)NominalInputPower);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(inputPowerBytes);
        _writtenInputPower = inputPowerBytes;

        byte[] powerAtMinimumDimLevelBytes = BitConverter.GetBytes((short)PowerAtMinimumDimLevel);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(powerAtMinimumDimLevelBytes);
        _writtenPowerAtMinimumDimLevel = powerAtMinimumDimLevelBytes;

        byte[] minVoltageBytes = BitConverter.GetBytes((short)NominalMinACMainsVoltage);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(minVoltageBytes);
        _writtenMinimumVoltage = minVoltageBytes;

        byte[] maxVoltageBytes = BitConverter.GetBytes((short)NominalMaxACMainsVoltage);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(maxVoltageBytes);
        _writtenMaxVoltage = maxVoltageBytes;

        
        // Low byte first, the inverse of Reading's three-byte decode; bits above 24 are dropped.
        _writtenLightOutPut = new byte[]
        {
        (byte)(NominalLightOutput & 0xFF),
        (byte)((NominalLightOutput >> 8) & 0xFF),
        (byte)((NominalLightOutput >> 16) & 0xFF)
        };

        
        _writtenCri = (byte)CRI;
        // High byte first, matching Reading's CCT decode.
        _writtenCct = new byte[] { (byte)((CCT >> 8) & 0xFF), (byte)(CCT & 0xFF) };
        _writtenDistributionType = LightDistributionType;

        
        // Text is ASCII-encoded into a zero-filled 24-byte field: longer text is cut at 24 bytes,
        // shorter text leaves trailing zeros that Reading trims off; characters outside ASCII
        // become '?'.
        byte[] colorContent = new byte[24];
        byte[] colorStrBytes = System.Text.Encoding.ASCII.GetBytes(LuminaireColorContent ?? string.Empty);
        Array.Copy(colorStrBytes, 0, colorContent, 0, Math.Min(colorStrBytes.Length, 24));
        _writtenLuminaireColor = colorContent;


        // Same scheme as the color field, with 60 bytes.
        byte[] idContent = new byte[60];
        byte[] idStrBytes = System.Text.Encoding.ASCII.GetBytes(LuminaireIdentificationContent ?? string.Empty);
        Array.Copy(idStrBytes, 0, idContent, 0, Math.Min(idStrBytes.Length, 60));
        _writtenLuminaireIdentification = idContent;


        
        // Packs the block in fixed order: 6 zero bytes, GTIN 6, serial 8, format 2, year 1, week
        // 1, four two-byte ratings 8, light output 3, CRI 1, CCT 2, distribution 1, color 24,
        // identification 60 and 3 zero bytes, 126 bytes in total. Changing any field width shifts
        // every later offset.
        List<byte> fullData = new List<byte>();
        fullData.AddRange(new byte[6]);              

        
        fullData.AddRange(gtinWritten);                
        fullData.AddRange(serialBytes);                
        fullData.AddRange(_writtenFormatId);           
        fullData.Add(_writtenYearOfManufacture);       
        fullData.Add(_writtenWeekOfManufacture);       

        fullData.AddRange(inputPowerBytes);            
        fullData.AddRange(powerAtMinimumDimLevelBytes);
        fullData.AddRange(minVoltageBytes);
        fullData.AddRange(maxVoltageBytes);

        
        fullData.AddRange(_writtenLightOutPut); 

        fullData.Add(_writtenCri);                     
        fullData.AddRange(_writtenCct);                
        fullData.Add(_writtenDistributionType);        

        fullData.AddRange(colorContent);
        fullData.AddRange(idContent);

        fullData.AddRange(new byte[3]);                

        // The whole bank is sent in one call; nothing is returned as parameter items.
        NFCProtocol.Instance.WriteMemoryBank01(fullData.ToArray());


        return new List<ParamItemType>();
    }
}
