/*
 * Console helpers shared by the programs: coloured error output, picking one of several NFC
 * readers by number, and reading a tag's product identification. DetectDriver reads the
 * identification items through the reader module and the memory layout the ProgramInitializer
 * holds. It copies the known item names into a ProductIdentModel, looks up the product model in
 * the product features by device type and subtype, and then prints the result. Both helpers report
 * their own failures through PrintError and return false or null.
 */
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Common.Reader;

namespace NORMEMEX.Common.Programs
{
    /// <summary>
    /// Console helpers the programs share.
    /// </summary>
    public static class Common
    {
        public static void PrintError(string error)
        {
            // The colour covers this one line only and is reset afterwards, so later output is not
            // left red.
            Console.ForegroundColor = ConsoleColor.DarkRed;
            Console.WriteLine(error);
            Console.ResetColor();
        }

        /// <summary>
        /// Lists the readers numbered from 1 and reads the number typed. With redirected input no
        /// one can answer, so it refuses and asks for --interface.
        /// </summary>
        public static bool TryPromptReaderSelection(List<NativeReader.DeviceInfoType> readers, string prompt, out uint deviceId)
        {
            deviceId = 0;
            if (Console.IsInputRedirected)
            {
                // Reports how many readers were found; the caller gets false and deviceId stays 0.
                PrintError($"{readers.Count} NFC readers found: pass --interface=ID (\"{CmdInfos.CMD_INTERFACES_PROG_NAME}\" lists the IDs).");
                return false;
            }
            // Shown numbers are the index plus one, so the first reader is 1. An empty list prints
            // nothing, and every answer then fails the range check below.
            for (int i = 0; i < readers.Count; i++)
                Console.WriteLine($"{i + 1}. {readers[i].DeviceName} (ID {readers[i].DeviceID})");
            Console.Write($"{prompt} ");
            // Rejects text that is not a whole number, 0, and anything above the count; with three
            // readers, "4" and "x" both fail.
            if (!int.TryParse(Console.ReadLine(), out int number) || number < 1 || number > readers.Count)
            {
                PrintError("No reader selected.");
                return false;
            }
            // Maps the shown number back to the zero-based list: typing 2 selects readers[1] and
            // returns its DeviceID, not the number 2.
            deviceId = readers[number - 1].DeviceID;
            return true;
        }

        /// <summary>
        /// Reads the tag's product identification through the active layout and prints GTIN,
        /// product model, type and firmware. Null when nothing could be read.
        /// </summary>
        public static ProductIdentModel? DetectDriver(nint pTag, ProgramInitializer programInitializer, ReaderModule readerModule)
        {
            // Items for the product identification entry are read through the layout pointer the
            // ProgramInitializer holds; an empty list is the only failure checked.
            var items = readerModule.ReadDataByPropName(pTag, programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
            if (items.Count == 0)
            {
                PrintError("The product identification could not be read from the tag.");
                return null;
            }

            var ident = new ProductIdentModel();
            // Items are matched by exact name. Unknown names are ignored, and a name that is
            // absent leaves that property at the model's default.
            items.ForEach(x =>
            {
                if (x.name == "firmware_version_major") ident.FirmwareVersionMajor = (int)x.value;
                else if (x.name == "firmware_version_minor") ident.FirmwareVersionMinor = (int)x.value;
                else if (x.name == "firmware_version_patch") ident.FirmwareVersionPatch = (int)x.value;
                else if (x.name == "device_type") ident.DeviceType = (int)x.value;
                else if (x.name == "device_subtype") ident.DeviceSubType = (int)x.value;
                else if (x.name == "gtin") ident.GTIN = x.arrayValue;
            });

            var features = programInitializer.ProductFeatures;
            int type = ident.DeviceType, subType = ident.DeviceSubType;
            // The device type picks which extension DMO type Find searches, with types 1 to 5 each
            // having their own. Any other type, or a null result from Find, leaves model null.
            string? model = type switch
            {
                1 => features.Find<NFCAExtensionsDMO>(type, subType)?.product_model,
                2 => features.Find<DALIExtensionsDMO>(type, subType)?.product_model,
                3 => features.Find<NFCBExtensionsDMO>(type, subType)?.product_model,
                4 => features.Find<FloorlampExtensionsDMO>(type, subType)?.product_model,
                5 => features.Find<DMXExtensionsDMO>(type, subType)?.product_model,
                _ => null
            };

            Console.WriteLine("GTIN:          {0}", ident.GTIN);
            // A null model prints as an empty field rather than dropping the line.
            Console.WriteLine("Product Model: {0}", model ?? "");
            // The cast prints the ProductDriverType name when the number is defined in that enum,
            // and otherwise just the number; the raw number and the subtype follow.
            Console.WriteLine("Device Type:   {0} ({1}), Subtype {2}", (ProductTypes.ProductDriverType)type, type, subType);
            Console.WriteLine("Firmware:      {0}.{1}.{2}", ident.FirmwareVersionMajor, ident.FirmwareVersionMinor, ident.FirmwareVersionPatch);
            // The identification is returned even when no product model was found; only an empty
            // read returns null.
            return ident;
        }
    }
}
