/*
 * Loads an encrypted file of JSON address maps, registers each map with a native mapping library
 * and lets callers choose which map is active. Load decodes the file, creates three native
 * instances and reads each entry's type string. Each entry is then registered with either the NFC
 * or the DALI instance, and both the returned index and the parsed object are kept. Activate and
 * ActivateByProductType later pass one of those indices back to the instance it was registered
 * with. Load must run before activation or property queries, and Destroy releases all three native
 * instances.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

using NORMEMEX.Common.EMF;
using NORMEMEX.Common.Mapping;

namespace NORMEMEX.Common.Products
{
    using static NORMEMEX.Common.EMF.EmfHandler;
    using static NORMEMEX.Common.Products.ProductTypes;

    using AddressMappingItemsObjBitsType = Mapping.AddressMappingItemsObjBitsType;
    using AddressMappingItemsObjType = Mapping.AddressMappingItemsObjType;
    using AddressMappingItemType = Mapping.AddressMappingItemType;
    using AddressMappingType = Mapping.AddressMappingType;

    [JsonSerializable(typeof(AddressMappingType))]
    public partial class MemoryLayoutMapping : JsonSerializerContext
    {
        public enum InstanceType
        {
            NFC,
            DALI,
            TWO_WIRE,
        }

        public enum MappingType
        {
            IDENT,
            FLOOR_LAMP,
            DALI,
            DMX,
            NFC_A,
            NFC_B,
            DALI_MB
        }

        /// <summary>
        /// These native instance handles stay nint.Zero until Load assigns new instances.
        /// </summary>
        public nint NFCMappingInstancePtr { get; set; } = nint.Zero;

        public nint DALIMappingInstancePtr { get; set; } = nint.Zero;

        public nint TwoWireMappingInstancePtr { get; set; } = nint.Zero;

        /// <summary>
        /// Each index is the value the native loader returned for one map type, and it stays 0
        /// until Load sees an entry of that type.
        /// </summary>
        private int _FLMappingIndex;

        private int _IdentMappingIndex;

        private int _DALIMappingIndex;

        private int _DMXMappingIndex;

        private int _NFCBMappingIndex;

        private int _DALIMBMappingIndex;


        /// <summary>
        /// These parsed copies of the entries sit alongside their native registrations and are set
        /// only when an entry of the matching type appears.
        /// </summary>
        public AddressMappingType FLMapping;

        public AddressMappingType DALIMapping;

        public AddressMappingType DMXMapping;

        public AddressMappingType IdentMapping;

        public AddressMappingType NFCBMapping;

        public AddressMappingType DALIMBMapping;

        /// <summary>
        /// Picks the native instance that matches the InstanceType and asks it for the named
        /// product's properties as JSON; an enum value outside the three named members returns an
        /// empty string.
        /// </summary>
        public string GetNFCProductPropertiesJsonByName(InstanceType type, string name)
        {
            if (type == InstanceType.NFC)
            {
                return NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(NFCMappingInstancePtr, name);
            }
            else if (type == InstanceType.DALI)
            {
                return NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(DALIMappingInstancePtr, name);
            }
            else if (type == InstanceType.TWO_WIRE)
            {
                return NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(TwoWireMappingInstancePtr, name);
            }
            else
                return string.Empty;
        }

        public bool Load(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            // Decoding with the file key and IV yields plainContents, a list of JSON strings that
            // are processed one map per entry.
            EmfObject entriesJsonStrList = Decode(data, EmfFileKeys.GetKey(), EmfFileKeys.GetIV());

            // Each call creates three new instances; Load never registers any map with the
            // two-wire instance.
            NFCMappingInstancePtr = NativeMapping.NewInstance();
            DALIMappingInstancePtr = NativeMapping.NewInstance();
            TwoWireMappingInstancePtr = NativeMapping.NewInstance();

            entriesJsonStrList.plainContents.ForEach(plainText =>
            {
                // The deserialized object is used here only to read its type field, while the
                // native library receives the raw JSON text.
                AddressMappingType tmp = JsonSerializer.Deserialize(plainText, Default.AddressMappingType);

                // Type strings must match exactly, so unrecognized types are skipped. If two
                // entries share a type, the later entry overwrites both the stored index and the
                // stored object.
                if (tmp.type == "ident")
                {
                    _IdentMappingIndex = NativeMapping.LoadAddressMapFileByInstance(NFCMappingInstancePtr, plainText);
                    IdentMapping = tmp;
                }
                else if (tmp.type == "mixed")
                {
                    // The "mixed" entry is stored as DALIMapping, and Activate uses its index for
                    // both MappingType.DALI and MappingType.NFC_A.
                    _DALIMappingIndex = NativeMapping.LoadAddressMapFileByInstance(NFCMappingInstancePtr, plainText);
                    DALIMapping = tmp;
                }
                else if (tmp.type == "dmx")
                {
                    _DMXMappingIndex = NativeMapping.LoadAddressMapFileByInstance(NFCMappingInstancePtr, plainText);
                    DMXMapping = tmp;
                }
                else if (tmp.type == "floorlamp")
                {
                    _FLMappingIndex = NativeMapping.LoadAddressMapFileByInstance(NFCMappingInstancePtr, plainText);
                    FLMapping = tmp;
                }
                else if (tmp.type == "nfcb")
                {
                    _NFCBMappingIndex = NativeMapping.LoadAddressMapFileByInstance(NFCMappingInstancePtr, plainText);
                    NFCBMapping = tmp;
                }
                else if (tmp.type == "dali_mb")
                {
                    // "dali_mb" is the only type registered with the DALI instance, so Activate
                    // must use that instance for its index.
                    _DALIMBMappingIndex = NativeMapping.LoadAddressMapFileByInstance(DALIMappingInstancePtr, plainText);
                    DALIMBMapping = tmp;
                }
            });

            // Returns true whenever it completes, and an exception from File.ReadAllBytes
            // propagates to the caller.
            return true;
        }

        public void ActivateByProductType(ProductTypes.ProductDriverType type)
        {
            // Any driver type not matched below falls back to IDENT; for example, a type other
            // than the five NFC types listed activates the ident map.
            MappingType mappingType = MappingType.IDENT;
            if (type == ProductDriverType.NFC_A)
            {
                mappingType = MappingType.NFC_A;
            }
            else if (type == ProductDriverType.NFC_B)
            {
                mappingType = MappingType.NFC_B;
            }
            else if (type == ProductDriverType.NFC_FLOOR_LAMP)
            {
                mappingType = MappingType.FLOOR_LAMP;
            }
            else if (type == ProductDriverType.NFC_DMX)
            {
                mappingType = MappingType.DMX;
            }
            else if (type == ProductDriverType.NFC_DALI)
            {
                mappingType = MappingType.DALI;
            }

            Activate(mappingType);
        }

        public void Activate(MappingType type)
        {
            // Each case passes an index together with the instance it was loaded into, because
            // indices are only meaningful within that instance. For example, DALI_MB goes to the
            // DALI instance and every other case goes to the NFC instance.
            switch (type)
            {
                case MappingType.IDENT:
                    NativeMapping.ActivateByInstance(NFCMappingInstancePtr, _IdentMappingIndex);
                    break;
                case MappingType.FLOOR_LAMP:
                    NativeMapping.ActivateByInstance(NFCMappingInstancePtr, _FLMappingIndex);
                    break;
                case MappingType.DALI:
                // DALI falls through to NFC_A, so both activate the index from the "mixed" entry.
                case MappingType.NFC_A:
                    NativeMapping.ActivateByInstance(NFCMappingInstancePtr, _DALIMappingIndex);
                    break;
                case MappingType.NFC_B:
                    NativeMapping.ActivateByInstance(NFCMappingInstancePtr, _NFCBMappingIndex);
                    break;
                case MappingType.DMX:
                    NativeMapping.ActivateByInstance(NFCMappingInstancePtr, _DMXMappingIndex);
                    break;
                case MappingType.DALI_MB:
                    NativeMapping.ActivateByInstance(DALIMappingInstancePtr, _DALIMBMappingIndex);
                    break;
            }
        }

        /// <summary>
        /// Releases all three instances that Load created, including the two-wire instance.
        /// </summary>
        public void Destroy()
        {
            NativeMapping.DestroyByInstance(NFCMappingInstancePtr);
            NativeMapping.DestroyByInstance(DALIMappingInstancePtr);
            NativeMapping.DestroyByInstance(TwoWireMappingInstancePtr);
        }
    }
}
