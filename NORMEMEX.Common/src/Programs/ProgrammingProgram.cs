/*
 * Loads one or two NFC configuration files, binds each one to a USB NFC reader, and programs one
 * tag per channel. AddArgs fills the config and reader-ID fields. Run then resolves the readers,
 * connects them, and starts one background task per loaded config. Each task waits for a tag,
 * checks its product identity, runs a fixed chain of validators over the config and writes the
 * enabled parameters. Each channel owns its own ProgramInitializer, reader handle and task ID,
 * while the log list and NFCDevice.Instance are shared. Exit must be called afterwards to release
 * reader handles and memory layout mappings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using static NORMEMEX.Common.Reader.NativeReader;
namespace NORMEMEX.Common.Programs{

/// <summary>
/// Holds state for two channels: fields with no suffix belong to Channel A, and those ending in 2
/// (or named ChannelB) belong to Channel B.
/// </summary>
public class ProgrammingProgram: IProgram
	{
		/// <summary>
		/// Set by --help; when true, Run prints usage and does nothing else.
		/// </summary>
		private bool cmdHelp = false;
		private int writeSize = -1;
		/// <summary>
		/// Reader DeviceID for Channel A. 0 means not chosen, and Run fills it from the reader list
		/// or from a prompt.
		/// </summary>
		private uint _DeviceID = 0;
		/// <summary>
		/// Channel A config; null means Channel A is not used. Run counts the non-null configs to
		/// decide between one and two channels.
		/// </summary>
		private NFCConfig _NFCConfig = null;
		/// <summary>
		/// Native reader handle for Channel A, created in Run by Init and released by CleanUp when
		/// non-zero.
		/// </summary>
		private nint _NFCReaderPtr = IntPtr.Zero;
		/// <summary>
		/// Random per-run ID whose first eight characters tag Channel A's console lines, log lines
		/// and summary row.
		/// </summary>
		private Guid _TaskID = Guid.NewGuid();
		/// <summary>
		/// Channel B counterparts of the four fields above, filled from --interface2 and --config2
		/// and handled the same way.
		/// </summary>
		private uint _DeviceID2 = 0;
		private NFCConfig _NFCConfig2 = null;
		private nint _NFCReaderPtr2 = IntPtr.Zero;
		private Guid _TaskID2 = Guid.NewGuid();

		/// <summary>
		/// Each channel has its own initializer because _PTask activates a product-specific memory
		/// layout on it, so each channel's activation stays on its own instance. Both initializers
		/// are destroyed in CleanUp even if a channel was unused.
		/// </summary>
		private ProgramInitializer _ProgramInitializerChannelA = new ProgramInitializer();  
		private ProgramInitializer _ProgramInitializerChannelB = new ProgramInitializer();  
		/// <summary>
		/// Timestamped log lines from both channel tasks; every append goes through AddLog.
		/// </summary>
		private List<string> Logs = new List<string>();
		/// <summary>
		/// The lock is static, so AddLog calls from the two channel tasks, or from any other
		/// instance, never append to a list concurrently.
		/// </summary>
		private static readonly object syncLock = new object();

		/// <summary>
		/// Prefixes the message with local time in yyyy/MM/dd HH:mm:ss.fff form and appends it.
		/// Both channel tasks call this, so the append is done under syncLock.
		/// </summary>
		public void AddLog(string message)
		{
			lock (syncLock)
			{
				string time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
				string buff = time + " " + message;
				this.Logs.Add(buff);
			}
		}

		/// <summary>
		/// Applies parsed arguments in order and stops at the first bad one, returning false. Names
		/// it does not know are ignored, and a repeated name overwrites the earlier value. Config
		/// files are loaded and checked here, so a missing or unreadable file fails argument
		/// handling before Run starts.
		/// </summary>
		public bool AddArgs(Args args)
		{
			foreach (Args.ArgObject argObject in args.ArgObjects)
			{
				try
				{
					if(argObject.Name == "help")
					{
						cmdHelp = true;
					}
					else if (argObject.Name == "interface")
					{
						// On failure TryParse writes 0 into _DeviceID, and the method returns
						// false anyway. An ID of 0 parses successfully but Run treats it as not
						// chosen.
						var pass = uint.TryParse(argObject.Value, out this._DeviceID);
						if (!pass)
						{
							Common.PrintError("Interface is not a valid ID");
							return false;
						}
					}
					else if (argObject.Name == "config")
					{
						// _LoadConfig prints its own error, so a null result just ends argument
						// handling.
						NFCConfig tempNFCConfig = _LoadConfig(argObject.Name,argObject.Value);
						if (tempNFCConfig == null)
						{
							return false;
						}
						this._NFCConfig = tempNFCConfig;
					}
					else if (argObject.Name == "interface2")
					{
						// Same handling as --interface, applied to Channel B.
						var pass = uint.TryParse(argObject.Value, out this._DeviceID2);
						if (!pass)
						{
							Common.PrintError("Interface2 is not a valid ID");
							return false;
						}
					}
					else if(argObject.Name == "config2")
					{
						// Loaded and checked exactly like --config; only the target field differs.
						NFCConfig tempNFCConfig = _LoadConfig(argObject.Name,argObject.Value);
						if (tempNFCConfig == null)
						{
							return false;
						}
						this._NFCConfig2 = tempNFCConfig;
					}
				}
				catch (Exception ex)
				{
					// Any exception from parsing or loading is printed in full and reported as
					// failure.
					Console.WriteLine(ex.ToString());
					return false;
				}
			}
			// Reached only when every argument was accepted or ignored.
			return true;
		}

		/// <summary>
		/// Prints the usage text; Run calls this instead of programming when --help was given.
		/// </summary>
		public void Help()
		{
			Usages usages = new Usages("Programming the Binary File to NFC Chip Memory.");
			usages.Add(new Usages.Info { Name = "--help", Description = "Help." });
			usages.Add(new Usages.Info { Name = "--interface=xxxxx", Description= "(Optional) NFC reader DeviceID. With a single reader, the default is used. With multiple readers, an interactive console prompts unless stdin is redirected; scripts must pass this. Use \"interfaces\" to list IDs." });
			usages.Add(new Usages.Info { Name = "--config=xxx.enc|xxx.xml", Description = "Input Config File (.enc or .xml)." });
			usages.Add(new Usages.Info { Name = "--interface2=xxxxx", Description = "(Optional) Select special interface for Channel 2" });
			usages.Add(new Usages.Info { Name = "--config2=xxx.enc", Description = "Input Config File for Channel 2." });
			usages.Print();
		}
		#region Common Functions
		/// <summary>
		/// Releases what Run created: each non-zero reader handle and the memory layout mappings of
		/// both initializers. Run calls it when a connection fails, and Exit calls it at the end.
		/// </summary>
		private void CleanUp()
		{
			if (_NFCReaderPtr != IntPtr.Zero)
			{
				NativeReader.Destroy(_NFCReaderPtr);
			}
			if (_NFCReaderPtr2 != IntPtr.Zero)
			{
				NativeReader.Destroy(_NFCReaderPtr2);
			}

			// Called for both channels regardless of which ones were used.
			_ProgramInitializerChannelA.MemLayoutMappingInstance.Destroy();
			_ProgramInitializerChannelB.MemLayoutMappingInstance.Destroy();
		}

		/// <summary>
		/// Cleanup entry point once Run has finished.
		/// </summary>
		public void Exit()
		{
			CleanUp();
		}

		/// <summary>
		/// Prints only a heading; the per-channel summary is written at the end of Run.
		/// </summary>
		public void PrintSummary()
		{
			Console.WriteLine("Summary");
		}
		/// <summary>
		/// Picks a loader by extension: .xml in any letter case goes to _LoadXmlConfig, and every
		/// other extension is treated as encrypted JSON. The encrypted path decrypts, deserializes,
		/// then checks the product type through Channel A's initializer; a device type or subtype
		/// of 0 rejects the file. On any failure it prints an error and returns null.
		/// </summary>
		private NFCConfig _LoadConfig(string argsName, string path)
		{
			// argsName is used only to echo the offending option, for example (--config2=a.enc).
			if (!File.Exists(path))
			{
				Common.PrintError($"(--{argsName}={path}) Input file is not exists.");
				return null;
			}

			// For example, 'Cfg.Xml' becomes '.XML'. A file with no extension gives an empty
			// string and takes the encrypted path.
			var extension = Path.GetExtension(path).ToUpper();

			// 處理 XML 格式
			if (extension == ".XML")
			{
				return _LoadXmlConfig(path);
			}

			// 處理 JSON 格式（*.enc）
			var rawBytes = File.ReadAllBytes(path);
			// The whole file is read first; a null result means the bytes could not be decrypted.
			var encryptJson = EncryptTextHelper.DecryptEncryptedContent(rawBytes);
			if (encryptJson == null)
			{
				Common.PrintError("Loding input config file was failed.");
				return null;
			}

			// Once its product type checks out, the deserialized config is returned as it is.
			var configV2 = NFCConfigHelper.Deserialize(encryptJson);
			if(configV2 == null)
			{
				Common.PrintError("Parsing input config file was failed.");
				return null;
			}

			// The parameters are turned back into JSON because GetBasicInfo takes JSON. Channel
			// A's initializer serves this lookup for both --config and --config2.
			var json = ParametersTypeJsonHelper.ToJsonString(configV2.Params);
			var basicInfo = ProductHelper.GetBasicInfo(this._ProgramInitializerChannelA, json);
			// A zero in either field means the product identification was not resolved, so the
			// file is refused.
			if(basicInfo.DeviceType == 0 || basicInfo.DeviceSubtype == 0)
			{
				Common.PrintError("Unknown product type.");
				return null;
			}

			return configV2;
		}

		/// <summary>
		/// Parses an XML parameter file, checks its product type the same way as the encrypted
		/// path, and wraps the parameters in a new NFCConfig. Read and parse exceptions are caught
		/// and reported, so the caller only ever sees null on failure.
		/// </summary>
		private NFCConfig _LoadXmlConfig(string path)
		{
			try
			{
				var xmlContent = File.ReadAllText(path);
				var paramsType = NFCConfigHelper.DeserializeFromXml(xmlContent);
				if (paramsType == null)
				{
					Common.PrintError("Failed to parse XML file.");
					return null;
				}

				// 將 ParametersType 轉換為 JSON 並使用現有的 ProductHelper
				var json = ParametersTypeJsonHelper.ToJsonString(paramsType);
				// Same product type gate as the .enc path, with its own error text.
				var basicInfo = ProductHelper.GetBasicInfo(this._ProgramInitializerChannelA, json);
				if (basicInfo.DeviceType == 0 || basicInfo.DeviceSubtype == 0)
				{
					Common.PrintError("Unknown product type from XML.");
					return null;
				}

				// 創建 NFCConfig 對象
				var configV2 = new NFCConfig
				{
					VersionName = paramsType.version ?? "",
					VersionCode = 0,
					Format = "XML",
					Id = Guid.NewGuid(),
					GTIN = 0,
					Timestamp = DateTime.Now,
					Params = paramsType
				};

				// VersionName falls back to an empty string when the XML has no version. Id and
				// Timestamp are new on each load, so loading the same file twice gives different
				// values.
				return configV2;
			}
			catch (Exception ex)
			{
				// Only the exception message is printed here, whereas AddArgs prints the whole
				// exception.
				Common.PrintError($"Failed to parse XML file: {ex.Message}");
				return null;
			}
		}

		#endregion
		#region Run

		/// <summary>
		/// Runs the whole job: it chooses readers, connects one per loaded config, runs each
		/// channel's task in parallel and prints a summary. An early return after a failed check
		/// creates no tasks. It completes after both tasks finish, and each task handles only one
		/// tag.
		/// </summary>
		public async Task Run()
		{
			// Help short-circuits everything, including the reader scan.
			if (cmdHelp)
			{
				Help();
				return;
			}

			// Check input data format: multiple Channel
			int configCount = 0;

			// The reader list is read once and reused for the ID checks, automatic assignment and
			// the device names shown by the tasks.
			var readerList = NativeReader.GetDeviceList();
			// Check NFC Readers
			if (this._NFCConfig != null && this._NFCConfig2 != null)
			{
				// Two configs need two physical readers, since each channel connects through its
				// own handle.
				if (readerList.Count < 2)
				{
					Common.PrintError("ERROR: There are two configs accepted, which means two interfaces are needed.");
					return;
				}
				configCount = 2;
			}
			else if ((this._NFCConfig == null && this._NFCConfig2 != null) || (this._NFCConfig != null && this._NFCConfig2 == null))
			{
				// Exactly one config is set. It may be either --config or --config2, and the
				// matching channel runs alone.
				configCount = 1;
			}
			else
			{
				// Neither config was given.
				configCount = 0;
			}

			if (configCount == 0)
			{
				Common.PrintError("ERROR: You should select at least one configuration.");
				return;
			}


			// An explicitly given ID must be in the current reader list; 0 skips this check and is
			// resolved later.
			if(this._DeviceID != 0)
			{
				bool exist = readerList.Exists(x => x.DeviceID == this._DeviceID);
				if(!exist)
				{
					Common.PrintError($"Device ID {this._DeviceID} was not exist, please try again.");
					return;
				}
			}

			if (this._DeviceID2 != 0)
			{
				bool exist = readerList.Exists(x => x.DeviceID == this._DeviceID2);
				if (!exist)
				{
					Common.PrintError($"Device ID {this._DeviceID2} was not exist, please try again.");
					return;
				}
			}

			// With two configs, any missing reader ID is filled with a reader not used by the
			// other channel. Example: readers [R1, R2] with no IDs give A=R1 and B=R2; with
			// --interface2=R1 they give A=R2. If both IDs were given, they are used as given.
			if (configCount == 2)
			{
				// 有兩個設定檔，兩個設定檔會隨機分派到不同的channel
				if (readerList.Count < 2)
				{
					Common.PrintError("ERROR: Two NFC reader devices are required but less than 2 devices found. Please check if the FEIG devices are connected or if they're being used by another program.");
					return;
				}

				if (this._DeviceID == 0 && this._DeviceID2 == 0)
				{
					this._DeviceID = readerList[0].DeviceID;
					this._DeviceID2 = readerList[1].DeviceID;
				}
				else if(this._DeviceID == 0 && this._DeviceID2 != 0)
				{
					// 找其他 Reader
					var _another =  readerList.First(x => x.DeviceID != this._DeviceID2).DeviceID;
					// First takes the earliest listed reader other than Channel B's; one exists
					// when the list holds two different IDs.
					this._DeviceID = _another;
				}else if (this._DeviceID != 0 && this._DeviceID2 == 0)
				{
					// 找其他 Reader
					var _another = readerList.First(x =>x.DeviceID != this._DeviceID).DeviceID;
					// Mirror case: Channel B gets the first reader that is not Channel A's.
					this._DeviceID2 = _another;
				}
			}else if (configCount == 1)
			{
				// 只有一個設定檔，只有一個reader
				if (readerList.Count == 0)
				{
					Common.PrintError("ERROR: No NFC reader device found. Please check if the FEIG device is connected or if it's being used by another program.");
					return;
				}
				// With a single config and either ID missing, one reader is chosen and written
				// into both ID fields, so whichever channel owns the config finds its ID. An
				// explicit ID wins; otherwise an interactive prompt runs when several readers
				// exist, and with one reader that reader is used. When both IDs are already set,
				// nothing changes.
				if (this._DeviceID == 0 || this._DeviceID2 == 0)
				{
					uint pickId;
					if (this._DeviceID != 0)
						pickId = this._DeviceID;
					else if (this._DeviceID2 != 0)
						pickId = this._DeviceID2;
					else if (readerList.Count > 1)
					{
						// A false return from the prompt ends Run before any reader is connected.
						if (!Common.TryPromptReaderSelection(readerList,
						        $"Select NFC reader (enter number):",
						        out pickId))
							return;
					}
					else
						pickId = readerList.First().DeviceID;

					// Both fields get the same ID. For example, --config2 alone with readers [R1]
					// sets both to R1, and Channel B then uses _DeviceID2.
					this._DeviceID = pickId;
					this._DeviceID2 = pickId;
				}
			}

			if (this._NFCConfig != null)
			{
				// Init creates a handle for a USB reader. It is stored before Connect so that
				// CleanUp can release it even if connecting fails.
				this._NFCReaderPtr = Init(HwPortType.USB_PORT);
				var connectRet = Connect(this._NFCReaderPtr, this._DeviceID);

				#region 顯示寫入哪些內容 
				// Collects the aliases of parameters that are enabled and selectable; they are
				// logged before the connection result is known.
				var _FuncNames = this._NFCConfig.Params.parameters.Where(x => x.enabled && x.selectable).Select(x =>x.alias).ToList();
				// Only the first eight characters of the task GUID are used, as a short channel
				// tag in every message.
				AddLog($"[Channel A({this._TaskID.ToString().Substring(0, 8)})] Write Functions: {string.Join(",",_FuncNames)}");

				#endregion

				// A failed connection aborts the whole run: CleanUp releases every handle created
				// so far, and no task starts.
				if (connectRet != ConnectStatusCode.CONNECTED)
				{
					this.AddLog($"[Channel A({this._TaskID.ToString().Substring(0, 8)})] Connect to {this._DeviceID} failure!");
				
					Console.ForegroundColor = ConsoleColor.DarkRed;
					Console.WriteLine("Connect to {0} failure!", this._DeviceID);
					Console.ResetColor();
				
					CleanUp();
					return;
				}
				this.AddLog($"[Channel A({this._TaskID.ToString().Substring(0, 8)})] Connect to {this._DeviceID} successfully!");
				// The shared device singleton records the last connected reader. When both
				// channels connect, Channel B's assignment below replaces this one.
				NFCDevice.Instance.CurrentReaderPtr = this._NFCReaderPtr;
				NFCDevice.Instance.IsConnected = true;
			}

			if (this._NFCConfig2 != null)
			{
				// Channel B repeats Channel A's connect sequence with its own handle, ID and task
				// tag.
				this._NFCReaderPtr2 = Init(HwPortType.USB_PORT);
				var connectRet = Connect(this._NFCReaderPtr2, this._DeviceID2);

				#region 顯示寫入哪些內容
				var _FuncNames = this._NFCConfig2.Params.parameters.Where(x => x.enabled && x.selectable).Select(x => x.alias).ToList();
				
					AddLog($"[Channel B({this._TaskID2.ToString().Substring(0, 8)})] Write Functions: {string.Join(",", _FuncNames)}");
				#endregion

				if (connectRet != ConnectStatusCode.CONNECTED)
				{
					this.AddLog($"[Channel B({this._TaskID2.ToString().Substring(0, 8)})] Connect to {this._DeviceID2} failure!");
					
					Console.ForegroundColor = ConsoleColor.DarkRed;
					Console.WriteLine("Connect to {0} failure!", this._DeviceID2);
					Console.ResetColor();
				
					// CleanUp also destroys Channel A's handle if it was already created.
					CleanUp();
					return;
				}
				this.AddLog($"[Channel B({this._TaskID2.ToString().Substring(0, 8)})] Connect to {this._DeviceID2} successfully!");

				// Set last, so with two channels this is the handle left in the singleton.
				NFCDevice.Instance.CurrentReaderPtr = this._NFCReaderPtr2;
				NFCDevice.Instance.IsConnected = true;
			}

			// Collects one task per loaded config; Task.WhenAll below waits on all of them.
			List<Task<TaskResult>> _ProgTaskList = new List<Task<TaskResult>>();

			// Programs one tag for one channel and returns whether it succeeded. It reads the
			// expected product type from the config, activates the matching memory layout, then
			// polls the reader once per second until a tag is opened. That first tag decides the
			// result: a product mismatch or a failed validation gives false; otherwise all
			// enabled, non-excluded parameters are written. Exceptions are logged and turned into
			// false.
			async Task<bool> _PTask(Guid taskID, string channelName, ProgramInitializer init, IntPtr readerPtr, NFCConfig cfg,UInt32 deviceId, string deviceName)
			{
				// Shadows the class field _TaskID; here it holds the short tag of whichever
				// channel's GUID was passed in.
				string _TaskID = taskID.ToString().Substring(0, 8);
				try
				{
					// One ReaderModule per task serves every read and write for this tag.
					ReaderModule readerModule = new ReaderModule();
					bool result = false;

					#region 顯示單一Tag結果
					// Both start at 0 and stay 0 if the identification parameter lacks device_type
					// or device_subtype.
					int driverType = 0;
					int driverSubtype = 0;
					// First throws when the config has no product identification parameter; the
					// catch below turns that into a failed task.
					cfg.Params.parameters.First(x=>x.name == NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME).props.ForEach(x =>
					{
						if (x.name == "device_type")
						{
							driverType = (int)x.value;
						}
						else if (x.name == "device_subtype")
						{
							driverSubtype = (int)x.value;
						}
					});
					BaseProductModel.DataModel<DALIExtensionsDMO>? DALIExtensionsDatas = null;
					BaseProductModel.DataModel<NFCAExtensionsDMO>? NFCAExtensionsDatas = null;
					BaseProductModel.DataModel<FloorlampExtensionsDMO>? FloroLampExtensionsDatas = null;
					BaseProductModel.DataModel<NFCBExtensionsDMO>? NFCBExtensionsDatas = null;
					BaseProductModel.DataModel<DMXExtensionsDMO>? DMXExtensionsDatas = null;
					// Each known driver type activates its memory layout, so later reads and
					// writes through NFCMappingInstancePtr use that product's layout: 1 NFC-A, 2
					// DALI, 3 NFC-B, 4 floor lamp, 5 DMX. Any other type activates nothing.
					if (driverType == 2)
					{
						// DALI
						DALIExtensionsDatas = init.ProductFeatures.Find<DALIExtensionsDMO>(driverType, driverSubtype);
						init.MemLayoutMappingInstance.ActivateByProductType(Products.ProductTypes.ProductDriverType.NFC_DALI);
					}
					else if (driverType == 1)
					{
						// NFCA
						NFCAExtensionsDatas = init.ProductFeatures.Find<NFCAExtensionsDMO>(driverType, driverSubtype);
						init.MemLayoutMappingInstance.ActivateByProductType(Products.ProductTypes.ProductDriverType.NFC_A);
					}
					else if (driverType == 4)
					{
						// Floor Lamp
						FloroLampExtensionsDatas = init.ProductFeatures.Find<FloorlampExtensionsDMO>(driverType, driverSubtype);
						init.MemLayoutMappingInstance.ActivateByProductType(Products.ProductTypes.ProductDriverType.NFC_FLOOR_LAMP);
					}
					else if (driverType == 3)
					{
						// NFC B
						NFCBExtensionsDatas = init.ProductFeatures.Find<NFCBExtensionsDMO>(driverType, driverSubtype);
						init.MemLayoutMappingInstance.ActivateByProductType(Products.ProductTypes.ProductDriverType.NFC_B);
					}else if (driverType == 5)
					{
						// DMX
						DMXExtensionsDatas = init.ProductFeatures.Find<DMXExtensionsDMO>(driverType, driverSubtype);
						init.MemLayoutMappingInstance.ActivateByProductType(Products.ProductTypes.ProductDriverType.NFC_DMX);
					}
					#endregion

					// Marks the start of polling, both on screen and in the log.
					Console.ForegroundColor = ConsoleColor.DarkYellow;
					Console.WriteLine($"[{channelName}({_TaskID})] Task Running: {deviceName} - {deviceId}, {cfg.Params.version}");
					Console.ResetColor();
					this.AddLog($"[{channelName}({_TaskID})] Start Task: {deviceName} - {deviceId}, {cfg.Params.version}");

					// Polls without a timeout. The loop ends only by returning once a tag handle
					// is obtained, or through an exception.
					while (true)
					{
						// Only the first UID in the scan is used; any other tags in the field are
						// ignored.
						List<string> tagUidList = ScanTags(readerPtr);
						
						if (tagUidList.Count > 0)
						{
							// A zero handle means the tag could not be opened, so the loop waits
							// and scans again.
							nint pTag = GetTag(readerPtr, tagUidList[0]);
							if (pTag != IntPtr.Zero)
							{
								#region 驗證裝置
								// [檢查] 裝置判斷
								List<JsonDataItemType> identificationResult = readerModule.ReadDataByPropName(pTag, init.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
								// The tag's own identification is read through the layout
								// activated above and compared with the config's type and subtype.
								int targetDeviceType = 0;
								int targetDeviceSubtype = 0;

								identificationResult.ForEach(x =>
								{
									if (x.name == "device_type")
									{
										// Convert.ToInt32 is used here while the config side uses
										// a cast; both end up as int for the comparison.
										targetDeviceType = Convert.ToInt32(x.value);
									}
									else if (x.name == "device_subtype")
									{
										targetDeviceSubtype = Convert.ToInt32(x.value);
									}
								});
								#endregion

								// The log line records Match or Not Match using the same test as
								// the branch below.
								AddLog($"[{channelName}({_TaskID})] Found {tagUidList[0]}, {(targetDeviceType != driverType || targetDeviceSubtype != driverSubtype ? "Not Match" : "Match")}");
								if (targetDeviceType != driverType || targetDeviceSubtype != driverSubtype)
								{
									// A mismatch prints an error and leaves result false, so the
									// task ends without writing.
									Common.PrintError($"[{channelName}({_TaskID})] ERROR: Device not match([{driverType},{driverSubtype}] ==> [{targetDeviceType},{targetDeviceSubtype}])!");
								}
								else
								{
									// success tracks only the write phase; a validation failure
									// never reaches it and leaves result false.
									bool success = true;

									// The validators run in a fixed order, and the first failure
									// stops the chain; each failure is printed and logged. Only
									// the AOC check and the capability check read from the tag;
									// the others look only at the config.
									CapabilityValidationResult aocRangeValidation = ValidateAocAgainstDcProductProperties(readerModule,pTag, init, cfg, driverType, driverSubtype);
									if (!aocRangeValidation.IsValid)
									{
										Common.PrintError($"[{channelName}({_TaskID})] ERROR: {aocRangeValidation.ErrorMessage}");
										AddLog($"[{channelName}({_TaskID})] AOC range validation failed: {aocRangeValidation.ErrorMessage}");
									}
									else
									{
										CapabilityValidationResult cloValidation = ValidateCloCurveParameters(cfg);
										if (!cloValidation.IsValid)
										{
											Common.PrintError($"[{channelName}({_TaskID})] ERROR: {cloValidation.ErrorMessage}");
											AddLog($"[{channelName}({_TaskID})] CLO validation failed: {cloValidation.ErrorMessage}");
										}
										else
										{
											CapabilityValidationResult intelligentCloValidation = ValidateIntelligentCloParameters(cfg);
											if (!intelligentCloValidation.IsValid)
											{
												Common.PrintError($"[{channelName}({_TaskID})] ERROR: {intelligentCloValidation.ErrorMessage}");
												AddLog($"[{channelName}({_TaskID})] Intelligent CLO validation failed: {intelligentCloValidation.ErrorMessage}");
											}
											else
											{
												CapabilityValidationResult diagnosticsSetValidation =ValidateDiagnosticsDcEmergencyLevel(cfg);
												if (!diagnosticsSetValidation.IsValid)
												{
													Common.PrintError($"[{channelName}({_TaskID})] ERROR: {diagnosticsSetValidation.ErrorMessage}");
													AddLog($"[{channelName}({_TaskID})] Diagnostics Set validation failed: {diagnosticsSetValidation.ErrorMessage}");
												}
												else
												{
													CapabilityValidationResult dimmingLimitValidation = ValidateDimmingLimitPercentageBlocks(cfg);
													if (!dimmingLimitValidation.IsValid)
													{
														Common.PrintError($"[{channelName}({_TaskID})] ERROR: {dimmingLimitValidation.ErrorMessage}");
														AddLog($"[{channelName}({_TaskID})] Dimming limit validation failed: {dimmingLimitValidation.ErrorMessage}");
													}
													else
													{
														CapabilityValidationResult daliAddressingValidation = ValidateDaliAddressingShortAddresses(cfg);
														if (!daliAddressingValidation.IsValid)
														{
															Common.PrintError($"[{channelName}({_TaskID})] ERROR: {daliAddressingValidation.ErrorMessage}");
															AddLog($"[{channelName}({_TaskID})] DALI addressing validation failed: {daliAddressingValidation.ErrorMessage}");
														}
														else
														{
															// Duplicate DALI short addresses only produce a
															// warning, and the chain continues.
															var daliAddressingCrossWarning = NFCConfigHelper.GetDaliAddressingDuplicateAssignedShortAddressWarning(cfg.Params);
															if (!string.IsNullOrEmpty(daliAddressingCrossWarning))
															{
																Console.ForegroundColor = ConsoleColor.DarkYellow;
																Console.WriteLine($"[{channelName}({_TaskID})] WARNING: {daliAddressingCrossWarning}");
																Console.ResetColor();
																AddLog($"[{channelName}({_TaskID})] WARNING: {daliAddressingCrossWarning}");
															}
															CapabilityValidationResult daliSettingValidation = ValidateDaliSettingBlocks(cfg);
															if (!daliSettingValidation.IsValid)
															{
																Common.PrintError($"[{channelName}({_TaskID})] ERROR: {daliSettingValidation.ErrorMessage}");
																AddLog($"[{channelName}({_TaskID})] DALI setting validation failed: {daliSettingValidation.ErrorMessage}");
															}
															else
															{
																CapabilityValidationResult tunableWhiteValidation = ValidateWarmCoolWhiteParameters(cfg, init, driverType, driverSubtype);
																if (!tunableWhiteValidation.IsValid)
																{
																	Common.PrintError($"[{channelName}({_TaskID})] ERROR: {tunableWhiteValidation.ErrorMessage}");
																	AddLog($"[{channelName}({_TaskID})] Tunable White validation failed: {tunableWhiteValidation.ErrorMessage}");
																}
																else
																{
																	CapabilityValidationResult dim010VSettingValidation = ValidateDim010VSettingParameters(cfg);
																	if (!dim010VSettingValidation.IsValid)
																	{
																		Common.PrintError($"[{channelName}({_TaskID})] ERROR: {dim010VSettingValidation.ErrorMessage}");
																		AddLog($"[{channelName}({_TaskID})] 0-10V Setting validation failed: {dim010VSettingValidation.ErrorMessage}");
																	}
																	else
																	{
																		CapabilityValidationResult corridorValidation = ValidateCorridorParameters(cfg);
																		if (!corridorValidation.IsValid)
																		{
																			Common.PrintError($"[{channelName}({_TaskID})] ERROR: {corridorValidation.ErrorMessage}");
																			AddLog($"[{channelName}({_TaskID})] Corridor validation failed: {corridorValidation.ErrorMessage}");
																		}
																		else
																		{
																			CapabilityValidationResult memoryBank01Validation = ValidateMemoryBank01Parameters(cfg);
																			if (!memoryBank01Validation.IsValid)
																			{
																				Common.PrintError($"[{channelName}({_TaskID})] ERROR: {memoryBank01Validation.ErrorMessage}");
																				AddLog($"[{channelName}({_TaskID})] Memory Bank 01 validation failed: {memoryBank01Validation.ErrorMessage}");
																			}
																			else
																			{
																				CapabilityValidationResult memoryBank207Validation = ValidateMemoryBank207Parameters(cfg);
																				if (!memoryBank207Validation.IsValid)
																				{
																					Common.PrintError($"[{channelName}({_TaskID})] ERROR: {memoryBank207Validation.ErrorMessage}");
																					AddLog($"[{channelName}({_TaskID})] Memory Bank 207 validation failed: {memoryBank207Validation.ErrorMessage}");
																				}
																				else
																				{
																					// [驗證] 過濾程式指定或多餘的參數
																					if (targetDeviceType != 3)
																					{
																						// Capability checking is skipped for device type 3.
																						// On failure this returns false straight away
																						// instead of reaching the common return below.
																						CapabilityValidationResult capabilityValidation = ValidateDeviceCapabilities(readerModule,pTag, init, cfg, targetDeviceType, targetDeviceSubtype);
																						if (!capabilityValidation.IsValid)
																						{
																							Common.PrintError($"[{channelName}({_TaskID})] ERROR: {capabilityValidation.ErrorMessage}");
																							AddLog($"[{channelName}({_TaskID})] Capability Validation Failed: {capabilityValidation.ErrorMessage}");
																							return false;
																						}
																					}

																					#region 單進度條寫入功能 
																					// 先取得目前程式的func數
																					decimal FuncCountOld = 0;
																					decimal FuncCountCurrent = 0;
																					decimal FuncCountTotal = 0;

																					// The count uses the same filter as the write list
																					// below, so progress reaches 100% after the last
																					// write. Example: four functions print 25, 50, 75
																					// and 100 percent; with three, 1/3*100 rounds to 33.
																					FuncCountTotal = (decimal)cfg.Params.parameters.Where(x => x.enabled && !IsExcludedParam(x.name)).Count();
																					FuncCountOld = FuncCountTotal;
																					// 排除不寫進Tag的
																					List<ParamItemType> _WriteFuncList = cfg.Params.parameters.Where(x => x.enabled && !IsExcludedParam(x.name)).ToList();

																					// Once a write fails, later functions are skipped
																					// and no further progress lines are printed, but the
																					// loop still runs to the end of the list.
																					foreach (var func in _WriteFuncList)
																					{
																						if (success)
																						{
																							// Converts the parameter's props into write props,
																							// which WriteDataByPropName addresses by the
																							// parameter name.
																							List<PropJsonType> props = Parameters.ParamItemToWriteProps(func);
																							success = readerModule.WriteDataByPropName(pTag, init.MemLayoutMappingInstance.NFCMappingInstancePtr, func.name, props);
																							FuncCountCurrent++;
																							// Decimal division avoids integer truncation;
																							// Convert.ToInt32 then rounds to the nearest whole
																							// number, with ties going to even.
																							int progress = Convert.ToInt32((FuncCountCurrent / FuncCountOld) * 100);
																							// Shows the alias when there is one and falls back
																							// to the internal name.
																							string funcName = !string.IsNullOrEmpty(func.alias) ? func.alias : func.name;
																							Console.WriteLine($"[{funcName}] Programming..... {progress}%");
																						}
																					}
																					#endregion

																					// After all functions are written, the dirty-bytes
																					// block is written and then the check block, each
																					// only if everything before it succeeded; device
																					// type 3 skips both.
																					if (success && targetDeviceType != 3)
																					{
																						// Bugfix for SMART-2707
																						success = WriteDirtyBytes(readerModule, pTag, init);
																					}
																					
																					if (success && targetDeviceType != 3)
																					{
																						// Bugfix for SMART-2707
																						success = WriteDirtyBytesCheck(readerModule, pTag, init);
																					}

																					if (success)
																					{
																						Console.WriteLine($"Programming {tagUidList[0]} Done!");
																						// Beeps on the reader last stored in
																						// NFCDevice.Instance.
																						NativeReader.Bee(NFCDevice.Instance.CurrentReaderPtr);
																					}
																					else
																					{
																						Console.WriteLine($"Programming {tagUidList[0]} Failed!");
																					}

																					// result becomes the channel's outcome and appears
																					// in the final summary.
																					result = success;
																					AddLog($"[{channelName}({_TaskID})] Programming {tagUidList[0]}, {(result ? "Successfully" : "Failed")}");
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}

								// Returned for the first tag that was opened, whether it
								// mismatched, failed validation or was written, so each task
								// handles exactly one tag.
								return result;
							}
						}

						// One-second pause between scans; Task.Delay yields the thread instead of
						// blocking it.
						await Task.Delay(1000); // Delay 1000 background thread, time is not accurate
					}
				}
				catch (Exception ex)
				{
					// Any exception, including a missing identification parameter, is logged and
					// printed and makes the task fail.
					this.AddLog($"[{channelName}({_TaskID})] ERROR: System Error! {ex.Message}");
					Common.PrintError($"[{channelName}({_TaskID})] ERROR: System Error! {ex.Message}");
					return false;
				}
			}


			#region 多線程執行
			// Run Task A
			if (this._NFCConfig != null)
			{   var _TaskRun = Task.Run(async () =>
				{
					// Task.Run moves the polling loop off the caller. The device name is looked up
					// by ID, which was checked against or taken from readerList above.
					bool success = await _PTask(this._TaskID,"Channel A",this._ProgramInitializerChannelA, this._NFCReaderPtr,this._NFCConfig,this._DeviceID,readerList.First(x=>x.DeviceID == this._DeviceID).DeviceName);
					return new TaskResult { TaskName = "Channel A", Success = success, TaskId = this._TaskID };
				});
				_ProgTaskList.Add(_TaskRun);
			}
			

			// Run Task B
			if (this._NFCConfig2 != null)
			{
				var _TaskRun = Task.Run(async () =>
				{
					// Channel B runs at the same time as Channel A, with its own initializer,
					// handle and config; only the log list and the console are shared.
					bool success = await _PTask(this._TaskID2,"Channel B",this._ProgramInitializerChannelB, this._NFCReaderPtr2, this._NFCConfig2, this._DeviceID2,readerList.First(x => x.DeviceID == this._DeviceID2).DeviceName);
					return new TaskResult { TaskName = "Channel B", Success = success, TaskId = this._TaskID2 };
				});
				_ProgTaskList.Add(_TaskRun);
			}
			#endregion

			// Waiting all Task done
			var results = await Task.WhenAll(_ProgTaskList.ToArray());
			
			// Summary rows follow the order in which the tasks were added, so Channel A comes
			// first when both run.
			Console.WriteLine();
			Console.WriteLine(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> SUMMARY <<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
			Console.WriteLine();
			this.AddLog(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> SUMMARY <<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
			if (results != null)
			{
				foreach (var item in results)
				{
					// Each row shows the current time and the short task tag, not the channel
					// name.
					if(item.Success)
					{
						Console.ForegroundColor = ConsoleColor.Green;
						Console.WriteLine($"{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")} ({item.TaskId.ToString().Substring(0, 8)}) ===> Successfully!");
						Console.ResetColor();
						this.AddLog($"[Summary]({item.TaskId.ToString().Substring(0, 8)}) ==> Successfully!");
					}
					else
					{
						Console.ForegroundColor = ConsoleColor.Red;  
						Console.WriteLine($"{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")} ({item.TaskId.ToString().Substring(0, 8)}) ===> Failed!");
						Console.ResetColor();
						this.AddLog($"[Summary]({item.TaskId.ToString().Substring(0, 8)}) ==> Failed!");
					}
				}
			}
			else
			{
				AddLog("[Get Results] ERROR: System Error!");
				Common.PrintError("System failed!");
			}
		}

		#endregion

		#region Write Function Order Control
		/// <summary>
		/// Result type of every validator. Each method starts with IsValid true; a failure sets it
		/// false with one message describing the first problem found.
		/// </summary>
		private class CapabilityValidationResult
		{
			public bool IsValid { get; set; }
			public string ErrorMessage { get; set; } = string.Empty;
		}

		/// <summary>
		/// Checks the configured AOC current against the DC minimum and maximum read from the tag.
		/// It passes when the AOC parameter is disabled, excluded or lacks aoc_current, and fails
		/// when the tag gives no DC properties or lacks either limit. For NFC-B the configured
		/// value is first converted using the subtype's maximum AOC, when that maximum is positive.
		/// Example: dc_min_current 100, dc_max_current 700 and aoc_current 750 fail, with the range
		/// shown in the message.
		/// </summary>
		private CapabilityValidationResult ValidateAocAgainstDcProductProperties(
			ReaderModule readerModule,
			nint pTag,
			ProgramInitializer programInitializer,
			NFCConfig cfg,
			int driverType,
			int driverSubtype)
		{
			var result = new CapabilityValidationResult { IsValid = true };

			ParamItemType? aocParam = cfg.Params.parameters
				.FirstOrDefault(p => p.enabled && !IsExcludedParam(p.name)
				                     && p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME);

			if (aocParam?.props == null)
				return result;

			PropItemType? aocProp = aocParam.props.FirstOrDefault(x => x.name == "aoc_current");
			if (aocProp == null)
				return result;

			var dcMinMax = readerModule.ReadDataByPropName(
				pTag,
				programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr,
				NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME);

			// An empty read counts as a failure, not as "no limits", so programming stops.
			if (dcMinMax.Count == 0)
			{
				result.IsValid = false;
				result.ErrorMessage = "Failed to read DC product properties (required for AOC range validation).";
				return result;
			}

			bool hasMin = false;
			bool hasMax = false;
			int dcMin = 0;
			int dcMax = 0;
			foreach (var item in dcMinMax)
			{
				if (item.name == "dc_min_current")
				{
					dcMin = (int)item.value;
					hasMin = true;
				}
				else if (item.name == "dc_max_current")
				{
					dcMax = (int)item.value;
					hasMax = true;
				}
			}

			if (!hasMin || !hasMax)
			{
				result.IsValid = false;
				result.ErrorMessage = "DC product properties are missing dc_min_current or dc_max_current; cannot validate AOC.";
				return result;
			}

			// The value is used as it is for every driver type except NFC-B.
			int aocMaReads = (int)aocProp.value;
			if (driverType == 3)
			{
				// NFC B
				int maxAoc = NFCBMaxAOCHelper.GetMaxAOC(driverSubtype);
				// A maximum of 0 or less keeps the raw configured value.
				if (maxAoc > 0)
				{
					aocMaReads = DataHelper.ConvertToNLM001xReadValue(driverSubtype, (int)aocProp.value, maxAoc);
				}
			}

			// Both bounds are inclusive.
			if (aocMaReads < dcMin || aocMaReads > dcMax)
			{
				result.IsValid = false;
				result.ErrorMessage =
					$"AOC is {aocMaReads} mA; allowed range for this product is [{dcMin}, {dcMax}] mA.";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Validates both CLO channels with the same 70–100% bounds and returns the first channel's
		/// failure before looking at the second.
		/// </summary>
		private CapabilityValidationResult ValidateCloCurveParameters(NFCConfig cfg)
		{
			CapabilityValidationResult channel01 = ValidateOneCloBlock(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, "Channel 01 (nfc_data_addr_func_clo)", 70, 100);
			if (!channel01.IsValid)
				return channel01;
			return ValidateOneCloBlock(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME, "Channel 02 (nfc_data_addr_func_clo2)", 70, 100);
		}

		/// <summary>
		/// Checks one 16-step CLO curve. Every step must have time_NN and percentage_NN (NN from 00
		/// to 15), every percentage must lie inside the bounds, times must strictly increase and
		/// percentages must not decrease. It passes when the parameter is absent, disabled,
		/// excluded or has no props. Example: times 0, 5, 5 fail at step 1 -&gt; 2.
		/// </summary>
		private CapabilityValidationResult ValidateOneCloBlock(NFCConfig cfg, string nfcAddressName, string labelForErrors, int percentageMin, int percentageMax)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == nfcAddressName);
			if (p?.props == null || p.props.Count == 0)
				return result;

			long[] times = new long[16];
			long[] percentages = new long[16];
			for (int step = 0; step < 16; step++)
			{
				// D2 gives two-digit names; for example, step 3 looks up time_03 and
				// percentage_03.
				string timeKey = $"time_{step:D2}";
				string pctKey = $"percentage_{step:D2}";
				PropItemType? timeProp = p.props.FirstOrDefault(x => x.name == timeKey);
				PropItemType? pctProp = p.props.FirstOrDefault(x => x.name == pctKey);
				if (timeProp == null || pctProp == null)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{labelForErrors}: missing {timeKey} or {pctKey} in configuration.";
					return result;
				}
				times[step] = timeProp.value;
				percentages[step] = pctProp.value;
			}

			// Ranges are checked for all steps before order, so a bad percentage is reported ahead
			// of an ordering problem.
			for (int step = 0; step < 16; step++)
			{
				long pct = percentages[step];
				if (pct < percentageMin || pct > percentageMax)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{labelForErrors}: CLO percentage at step {step} is {pct}%; allowed [{percentageMin}, {percentageMax}]%.";
					return result;
				}
			}

			// Compares each step with the next, 15 pairs for 16 steps, and reports the first pair
			// that breaks a rule.
			for (int step = 0; step < 15; step++)
			{
				if (times[step + 1] <= times[step])
				{
					result.IsValid = false;
					result.ErrorMessage = $"{labelForErrors}: CLO time must strictly increase (step {step} -> {step + 1}: {times[step]} -> {times[step + 1]} kHours).";
					return result;
				}
				if (percentages[step + 1] < percentages[step])
				{
					result.IsValid = false;
					result.ErrorMessage = $"{labelForErrors}: CLO level must not decrease (step {step} -> {step + 1}: {percentages[step]}% -> {percentages[step + 1]}%).";
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// Checks the intelligent CLO block: enable must be 0 or 1, temperature_difference is
		/// stored offset by 60, lifetime_01 to lifetime_07 must be 1–255, and temperature_01 to
		/// temperature_07 must be 0–150. When all seven temperatures exist, they must not decrease.
		/// Props that are absent are not required.
		/// </summary>
		private CapabilityValidationResult ValidateIntelligentCloParameters(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			string label = NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME;
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var enable = p.props.FirstOrDefault(x => x.name == "enable");
			if (enable != null && enable.value != 0 && enable.value != 1)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: enable is {enable.value}; allowed 0 or 1.";
				return result;
			}

			var temperatureDifference = p.props.FirstOrDefault(x => x.name == "temperature_difference");
			if (temperatureDifference != null)
			{
				// The stored value minus 60 gives the displayed difference, so stored values 0–120
				// pass. Example: 75 gives 15 °C, while 130 gives 70 and fails.
				long uiValue = temperatureDifference.value - 60;
				if (uiValue < -60 || uiValue > 60)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: temperature_difference implies {uiValue} °C UI; allowed [-60, 60] °C.";
					return result;
				}
			}

			// Range checks run per index, and each index checks its lifetime before its
			// temperature.
			for (int i = 1; i <= 7; i++)
			{
				string idx = $"{i:D2}";
				var lifetime = p.props.FirstOrDefault(x => x.name == "lifetime_" + idx);
				if (lifetime != null && (lifetime.value < 1 || lifetime.value > 255))
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: lifetime_{idx} is {lifetime.value}; allowed [1, 255] kHours.";
					return result;
				}
				var temperature = p.props.FirstOrDefault(x => x.name == "temperature_" + idx);
				if (temperature != null && (temperature.value < 0 || temperature.value > 150))
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: temperature_{idx} is {temperature.value} °C; allowed [0, 150] °C.";
					return result;
				}
			}

			// Ordering is checked only when every temperature is present; one missing entry skips
			// it. Equal neighbours pass, for example 60, 60, 70.
			long[] temperatures = new long[7];
			bool allTemperatures = true;
			for (int i = 1; i <= 7; i++)
			{
				string idx = $"{i:D2}";
				var temperature = p.props.FirstOrDefault(x => x.name == "temperature_" + idx);
				if (temperature == null)
				{
					allTemperatures = false;
					break;
				}
				temperatures[i - 1] = temperature.value;
			}

			if (allTemperatures)
			{
				for (int i = 0; i < 6; i++)
				{
					if (temperatures[i] > temperatures[i + 1])
					{
						result.IsValid = false;
						result.ErrorMessage = label + ": The current temperature should be higher than the previous value and lower than the next value.";
						return result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Both diagnostics channels use emergency_level bounds of 1–100, with channel 01 checked
		/// first.
		/// </summary>
		private CapabilityValidationResult ValidateDiagnosticsDcEmergencyLevel(NFCConfig cfg)
		{
			CapabilityValidationResult channel01 = ValidateOneDiagnosticsEmergencyLevel(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME, "Channel 01 (nfc_data_addr_func_diagnostics_set)", 1, 100);
			if (!channel01.IsValid)
				return channel01;
			return ValidateOneDiagnosticsEmergencyLevel(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME, "Channel 02 (nfc_data_addr_func_diagnostics_set2)", 1, 100);
		}

		/// <summary>
		/// Passes when the block or emergency_level is missing; otherwise the level must lie within
		/// the inclusive bounds, so 0 fails and 100 passes.
		/// </summary>
		private CapabilityValidationResult ValidateOneDiagnosticsEmergencyLevel(NFCConfig cfg, string nfcAddressName, string labelForErrors, int levelMin, int levelMax)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == nfcAddressName);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var emergencyLevel = p.props.FirstOrDefault(x => x.name == "emergency_level");
			if (emergencyLevel == null)
				return result;

			long level = emergencyLevel.value;
			if (level < levelMin || level > levelMax)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{labelForErrors}: emergency_level is {level}; allowed [{levelMin}, {levelMax}] (%).";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Both dimming limit channels are checked against 1–100%, stopping at channel 01's
		/// failure.
		/// </summary>
		private CapabilityValidationResult ValidateDimmingLimitPercentageBlocks(NFCConfig cfg)
		{
			CapabilityValidationResult channel01 = ValidateOneDimmingLimitPercentageBlock(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME, "Channel 01 (nfc_data_addr_func_dimming_percentage_limit)", 1, 100);
			if (!channel01.IsValid)
				return channel01;
			return ValidateOneDimmingLimitPercentageBlock(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME, "Channel 02 (nfc_data_addr_func_dimming_percentage_limit2)", 1, 100);
		}

		/// <summary>
		/// Checks one dimming limit block. enabled, if present, must be 0 or 1. The min and max dim
		/// percentages must be both present or both absent, each inside the bounds, with max not
		/// below min. Example: min 10 with max 5 fails, and both absent passes even when enabled is
		/// 1.
		/// </summary>
		private CapabilityValidationResult ValidateOneDimmingLimitPercentageBlock(NFCConfig cfg, string nfcAddressName, string labelForErrors, int percentageMin, int percentageMax)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == nfcAddressName);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var enabled = p.props.FirstOrDefault(x => x.name == "enabled");
			if (enabled != null && enabled.value != 0 && enabled.value != 1)
			{
				result.IsValid = false;
				result.ErrorMessage = labelForErrors + ": enabled must be 0 or 1.";
				return result;
			}

			var minDim = p.props.FirstOrDefault(x => x.name == "min_dim_percentage");
			var maxDim = p.props.FirstOrDefault(x => x.name == "max_dim_percentage");
			if (minDim == null && maxDim == null)
				return result;

			// Exactly one of the pair being present is an error.
			if (minDim == null || maxDim == null)
			{
				result.IsValid = false;
				result.ErrorMessage = labelForErrors + ": both min_dim_percentage and max_dim_percentage are required (same as desktop export).";
				return result;
			}

			long minValue = minDim.value;
			long maxValue = maxDim.value;
			if (minValue < percentageMin || minValue > percentageMax)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{labelForErrors}: min_dim_percentage is {minValue}; allowed [{percentageMin}, {percentageMax}] (%).";
				return result;
			}
			if (maxValue < percentageMin || maxValue > percentageMax)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{labelForErrors}: max_dim_percentage is {maxValue}; allowed [{percentageMin}, {percentageMax}] (%).";
				return result;
			}
			if (maxValue < minValue)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{labelForErrors}: max_dim_percentage ({maxValue}) must be >= min_dim_percentage ({minValue}).";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Checks both DALI short addresses in the addressing block; each value present must be
		/// 0–63 or 255. Missing props pass.
		/// </summary>
		private CapabilityValidationResult ValidateDaliAddressingShortAddresses(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			string addrErr = NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME;
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var channel01 = p.props.FirstOrDefault(x => x.name == "channel_01_short_address");
			if (channel01 != null && !IsValidDaliShortAddressOrUnaddressed(channel01.value))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{addrErr}: channel_01_short_address is {channel01.value}; allowed 0–63 or 255 (UnAddress).";
				return result;
			}

			var channel02 = p.props.FirstOrDefault(x => x.name == "channel_02_short_address");
			if (channel02 != null && !IsValidDaliShortAddressOrUnaddressed(channel02.value))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{addrErr}: channel_02_short_address is {channel02.value}; allowed 0–63 or 255 (UnAddress).";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Runs the DALI setting check on the channel 01 block and then on the channel 02 block.
		/// </summary>
		private CapabilityValidationResult ValidateDaliSettingBlocks(NFCConfig cfg)
		{
			CapabilityValidationResult channel01 = ValidateSingleNfcDaliSettingParam(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME);
			if (!channel01.IsValid)
				return channel01;
			return ValidateSingleNfcDaliSettingParam(cfg, NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME);
		}

		/// <summary>
		/// Checks one DALI setting block: dimming_curve must be 0 or 1; fade_time_rate must be one
		/// byte with a fade rate nibble of 1–15; the power-on and system-failure levels go through
		/// IsValidDaliSettingLevelMaskOrReserved; both colour temperatures must be 65535 or
		/// 151–666. The parameter name itself serves as the error label.
		/// </summary>
		private CapabilityValidationResult ValidateSingleNfcDaliSettingParam(NFCConfig cfg, string parameterNfcName)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == parameterNfcName);
			if (p?.props == null || p.props.Count == 0)
				return result;

			string label = parameterNfcName;

			var dimmingCurve = p.props.FirstOrDefault(x => x.name == "dimming_curve");
			if (dimmingCurve != null && dimmingCurve.value != 0 && dimmingCurve.value != 1)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: dimming_curve is {dimmingCurve.value}; allowed 0 (log) or 1 (linear).";
				return result;
			}

			var fadeTimeRate = p.props.FirstOrDefault(x => x.name == "fade_time_rate");
			if (fadeTimeRate != null && !IsValidDaliFadeTimeRateByteEncoding(fadeTimeRate.value))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: fade_time_rate is {fadeTimeRate.value}; fade rate nibble must be 1–15, time gear nibble 0–15 (single byte encoding).";
				return result;
			}

			var powerOnLevel = p.props.FirstOrDefault(x => x.name == "power_on_level");
			if (powerOnLevel != null && !IsValidDaliSettingLevelMaskOrReserved(powerOnLevel.value))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: power_on_level is {powerOnLevel.value}; allowed 0, 255 (MASK), or 1–254.";
				return result;
			}

			var systemFailureLevel = p.props.FirstOrDefault(x => x.name == "system_failure_level");
			if (systemFailureLevel != null && !IsValidDaliSettingLevelMaskOrReserved(systemFailureLevel.value))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: system_failure_level is {systemFailureLevel.value}; allowed 0, 255 (MASK), or 1–254.";
				return result;
			}

			var powerOnColorTemperature = p.props.FirstOrDefault(x => x.name == "power_on_color_temperature");
			if (powerOnColorTemperature != null && !IsValidDaliSettingMirekOrMask(powerOnColorTemperature.value, 65535))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: power_on_color_temperature is {powerOnColorTemperature.value}; allowed MASK 65535 or mirek 151–666 (see ColorUtil).";
				return result;
			}

			var systemFailureColorTemperature = p.props.FirstOrDefault(x => x.name == "system_failure_color_temperature");
			if (systemFailureColorTemperature != null && !IsValidDaliSettingMirekOrMask(systemFailureColorTemperature.value, 65535))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{label}: system_failure_color_temperature is {systemFailureColorTemperature.value}; allowed MASK 65535 or mirek 151–666 (see ColorUtil).";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Builds a Dim010VSettingValidationInput from the 0–10V block and lets
		/// Dim010VSettingValidator decide. Voltages are stored in hundredths and min_output in
		/// tenths, so a stored 1000 becomes 10.0 V and a stored 15 becomes 1.5. Missing props
		/// become null.
		/// </summary>
		private CapabilityValidationResult ValidateDim010VSettingParameters(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			string label = NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME;
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var dimmingCurve = p.props.FirstOrDefault(x => x.name == "dimming_curve");
			var dimToZero = p.props.FirstOrDefault(x => x.name == "dim_to_zero");
			// A missing prop or a value of 1 means dim-to-zero; any other stored value turns it
			// off.
			bool isDimToZero = dimToZero == null || dimToZero.value == 1;

			var input = new Dim010VSettingValidationInput
			{
				LabelPrefix = label,
				DimToZero = isDimToZero,
				DimmingCurve = dimmingCurve != null ? (int)dimmingCurve.value : (int?)null,
				MaxDimVol = FromHundredths(p.props.FirstOrDefault(x => x.name == "max_dim_vol")),
				MinDimVol = FromHundredths(p.props.FirstOrDefault(x => x.name == "min_dim_vol")),
				MinOutput = FromTenths(p.props.FirstOrDefault(x => x.name == "min_output")),
				LampOnVol = FromHundredths(p.props.FirstOrDefault(x => x.name == "lamp_on_vol")),
				LampOffVol = FromHundredths(p.props.FirstOrDefault(x => x.name == "lamp_off_vol"))
			};

			// Only the validator's message is copied; its other fields are not used here.
			Dim010VValidationResult validation = Dim010VSettingValidator.Validate(input);
			if (!validation.IsValid)
			{
				result.IsValid = false;
				result.ErrorMessage = validation.ErrorMessage;
			}
			return result;

			// Local helpers; the d suffix forces floating-point division, so 250 becomes 2.5
			// rather than 2.
			static double? FromHundredths(PropItemType? prop) => prop != null ? prop.value / 100d : (double?)null;

			static double? FromTenths(PropItemType? prop) => prop != null ? prop.value / 10d : (double?)null;
		}

		/// <summary>
		/// Splits a single byte into a low fade-rate nibble and a high time nibble. Example: 0x23
		/// gives rate 3 and time 2 and passes; 0x20 has rate 0 and fails; 256 fails the byte check.
		/// </summary>
		private static bool IsValidDaliFadeTimeRateByteEncoding(long fadeTimeRate)
		{
			if (fadeTimeRate < 0 || fadeTimeRate > 255)
				return false;

			int fadeRateNibble = (int)(fadeTimeRate & 0x0F);
			int timeGearNibble = (int)((fadeTimeRate >> 4) & 0x0F);
			// Desktop dropdown: fade rate codes 1–15 only (fade time codes 0–15)
			return fadeRateNibble >= 1 && fadeRateNibble <= 15 && timeGearNibble >= 0 && timeGearNibble <= 15;
		}

		/// <summary>
		/// 0 and 255 are named cases; together with 1–254, every value from 0 to 255 is accepted.
		/// </summary>
		private static bool IsValidDaliSettingLevelMaskOrReserved(long level)
		{
			if (level == 0 || level == 255)
				return true;
			return level >= 1 && level <= 254;
		}

	    /// <summary>
	    /// Accepts the mask value or a mirek in 151–666 inclusive; callers pass 65535 as the mask.
	    /// </summary>
	    private static bool IsValidDaliSettingMirekOrMask(long value, long mask)
	    {
	        if (value == mask)
	            return true;
	        return value >= 151 && value <= 666;
	    }

		/// <summary>
		/// Validates the tunable white block. Current limits come from the product features for the
		/// driver type; for DALI they may be replaced by a MultiDT6 row chosen by the firmware
		/// version in the config's identification parameter. dt8_operation_mode selects the rules:
		/// mode 0 checks each AOC against the DT8 range plus the colour temperature props, and
		/// modes 1 and 2 check warm and cold AOC against the DT6 per-channel and combined limits.
		/// </summary>
		private CapabilityValidationResult ValidateWarmCoolWhiteParameters(
			NFCConfig cfg,
			ProgramInitializer programInitializer,
			int driverType,
			int driverSubtype)
		{
			var result = new CapabilityValidationResult { IsValid = true };

			string tunableWhiteErr = NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME;

			ParamItemType? wwParam = cfg.Params.parameters.FirstOrDefault(p =>
				p.enabled && !IsExcludedParam(p.name)
				          && p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME);

			if (wwParam?.props == null || wwParam.props.Count == 0)
				return result;

			// Missing firmware props leave version 0.0, which then matches only MultiDT6 rows
			// starting at 0.0.
			GetFirmwareVersionsFromProgrammingIdentConfig(cfg, out int firmwareMajor, out int firmwareMinor);
			// Limits are resolved before any prop check, so an unsupported driver type fails even
			// when the block's values would pass.
			if (!TryResolveTunableWhiteCurrentLimits(programInitializer, driverType, driverSubtype, firmwareMajor, firmwareMinor,
				    out int dt8PerChMin, out int dt8PerChMax, out int dt6PerChMin, out int dt6PerChMax, out int dt6TotalCombined,
				    out string? limitsError))
			{
				result.IsValid = false;
				result.ErrorMessage = limitsError ?? tunableWhiteErr + ": could not resolve current limits for this product.";
				return result;
			}

			PropItemType? dt8OpModeProp = wwParam.props.FirstOrDefault(x => x.name == "dt8_operation_mode");
			// The mode prop is mandatory once the block has any props.
			if (dt8OpModeProp == null)
			{
				result.IsValid = false;
				result.ErrorMessage = tunableWhiteErr + ": dt8_operation_mode is required (desktop always exports it with Tunable White parameters).";
				return result;
			}

			long opMode = dt8OpModeProp.value;
			if (opMode < 0 || opMode > 2)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{tunableWhiteErr}: dt8_operation_mode is {opMode}; allowed 0 (DT8 Tunable White), 1 (DT6 synced), 2 (DT6 independent).";
				return result;
			}

			PropItemType? aocWarmProp = wwParam.props.FirstOrDefault(x => x.name == "aoc_warm_white");
			PropItemType? aocColdProp = wwParam.props.FirstOrDefault(x => x.name == "aoc_cold_white");

			if (opMode == 0)
			{
				var dt8Phys = ValidateTunableWhiteDt8AocProps(tunableWhiteErr, aocWarmProp, aocColdProp, dt8PerChMin, dt8PerChMax);
				if (!dt8Phys.IsValid)
					return dt8Phys;

				// Each colour temperature present must fit a 16-bit value and then 1500–6666 K.
				// The wider check runs first, so 70000 reports the 16-bit range.
				var physColorTempNames = new[] { "physical_warmest", "physical_coolest", "tc_warmest", "tc_coolest" };
				foreach (string ctName in physColorTempNames)
				{
					PropItemType? p = wwParam.props.FirstOrDefault(x => x.name == ctName);
					if (p == null) continue;
					if (p.value < 0 || p.value > 65535)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: {ctName} is {p.value}; allowed 0–65535 (ushort wire).";
						return result;
					}

					if (p.value < 1500 || p.value > 6666)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: {ctName} is {p.value} K; allowed 1500–6666 (desktop ColorUtil clamp band).";
						return result;
					}
				}

				// Ordering is checked only when all four are present, requiring physical_warmest
				// <= tc_warmest <= tc_coolest <= physical_coolest. Example: 2700, 6500, 3000, 6000
				// pass; a tc_warmest of 2500 fails the physical_warmest rule.
				if (physColorTempNames.All(n => wwParam.props.Any(x => x.name == n)))
				{
					PropItemType? pw = wwParam.props.First(p => p.name == "physical_warmest");
					PropItemType? pc = wwParam.props.First(p => p.name == "physical_coolest");
					PropItemType? tw = wwParam.props.First(p => p.name == "tc_warmest");
					PropItemType? tc = wwParam.props.First(p => p.name == "tc_coolest");
					long pW = pw.value, pC = pc.value, tW = tw.value, tC = tc.value;
					if (pW > pC)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: physical_warmest ({pW} K) must be <= physical_coolest ({pC} K).";
						return result;
					}
					if (tW > tC)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: tc_warmest ({tW} K) must be <= tc_coolest ({tC} K).";
						return result;
					}
					if (pW > tW)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: physical_warmest ({pW} K) must be <= tc_warmest ({tW} K) (desktop rule).";
						return result;
					}
					if (pC < tC)
					{
						result.IsValid = false;
						result.ErrorMessage = $"{tunableWhiteErr}: physical_coolest ({pC} K) must be >= tc_coolest ({tC} K) (desktop rule).";
						return result;
					}
				}
			}
			else
			{
				bool hasWarm = aocWarmProp != null;
				bool hasCold = aocColdProp != null;
				// In the DT6 modes the two currents are optional as a pair, so giving only one is
				// an error.
				if (hasWarm != hasCold)
				{
					result.IsValid = false;
					result.ErrorMessage =
						$"{tunableWhiteErr}: DT6 mode ({opMode}) requires both aoc_warm_white and aoc_cold_white when currents are specified.";
					return result;
				}

				if (hasWarm && hasCold)
				{
					if (aocWarmProp!.value < 0 || aocWarmProp.value > 65535 || aocColdProp!.value < 0 || aocColdProp.value > 65535)
					{
						result.IsValid = false;
						result.ErrorMessage = tunableWhiteErr + ": AOC currents must be within 0–65535 mA (ushort wire).";
						return result;
					}

					int warmMa = (int)aocWarmProp.value;
					int coldMa = (int)aocColdProp.value;
					if (warmMa < dt6PerChMin || warmMa > dt6PerChMax)
					{
						result.IsValid = false;
						result.ErrorMessage =
							$"{tunableWhiteErr}: aoc_warm_white is {warmMa} mA; allowed [{dt6PerChMin}, {dt6PerChMax}] for DT6 (product / MultiDT6).";
						return result;
					}

					if (coldMa < dt6PerChMin || coldMa > dt6PerChMax)
					{
						result.IsValid = false;
						result.ErrorMessage =
							$"{tunableWhiteErr}: aoc_cold_white is {coldMa} mA; allowed [{dt6PerChMin}, {dt6PerChMax}] for DT6 (product / MultiDT6).";
						return result;
					}

					// Example: warm 500 and cold 600 give 1100 mA, which fails if dt6TotalCombined
					// is 1000, even though each current fits its per-channel range.
					int sumMa = warmMa + coldMa;
					if (sumMa > dt6TotalCombined)
					{
						result.IsValid = false;
						result.ErrorMessage =
							$"{tunableWhiteErr}: warm + cold AOC ({sumMa} mA) exceeds DT6 total allowed ({dt6TotalCombined} mA).";
						return result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Checks each AOC present against the 16-bit range and then against the DT8 per-channel
		/// limits, warm first. Unlike DT6 mode, either current may be given alone, and no total is
		/// checked.
		/// </summary>
		private static CapabilityValidationResult ValidateTunableWhiteDt8AocProps(string label, PropItemType? warmAoc, PropItemType? coldAoc,
			int dt8PerChannelMin, int dt8PerChannelMax)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			if (warmAoc != null)
			{
				if (warmAoc.value < 0 || warmAoc.value > 65535)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: aoc_warm_white is {warmAoc.value}; allowed 0–65535 (ushort wire).";
					return result;
				}
				int w = (int)warmAoc.value;
				if (w < dt8PerChannelMin || w > dt8PerChannelMax)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: aoc_warm_white is {w} mA; allowed [{dt8PerChannelMin}, {dt8PerChannelMax}] for DT8 (product table).";
					return result;
				}
			}

			if (coldAoc != null)
			{
				if (coldAoc.value < 0 || coldAoc.value > 65535)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: aoc_cold_white is {coldAoc.value}; allowed 0–65535 (ushort wire).";
					return result;
				}
				int c = (int)coldAoc.value;
				if (c < dt8PerChannelMin || c > dt8PerChannelMax)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: aoc_cold_white is {c} mA; allowed [{dt8PerChannelMin}, {dt8PerChannelMax}] for DT8 (product table).";
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads firmware major and minor from the config's product identification parameter,
		/// whether or not it is enabled. A missing parameter or missing props leave both at 0.
		/// </summary>
		private static void GetFirmwareVersionsFromProgrammingIdentConfig(NFCConfig cfg, out int major, out int minor)
		{
			major = 0;
			minor = 0;
			var id = cfg.Params.parameters.FirstOrDefault(p =>
				p.name == NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
			if (id?.props == null) return;
			foreach (PropItemType p in id.props)
			{
				if (p.name == "firmware_version_major") major = (int)p.value;
				else if (p.name == "firmware_version_minor") minor = (int)p.value;
			}
		}

		/// <summary>
		/// Returns the current limits for the product. For DALI, DT8 limits come from the features
		/// row and DT6 limits from its extensions, unless a MultiDT6 row covers the firmware. For
		/// NFC-A, the features row gives the DT8 limits and its tunable-white extensions give the
		/// DT6 ones. Other driver types and missing feature rows return false with a message,
		/// leaving all outputs at 0.
		/// </summary>
		private static bool TryResolveTunableWhiteCurrentLimits(
			ProgramInitializer programInitializer,
			int driverType,
			int driverSubtype,
			int firmwareMajor,
			int firmwareMinor,
			out int dt8PerChannelMin,
			out int dt8PerChannelMax,
			out int dt6PerChannelMin,
			out int dt6PerChannelMax,
			out int dt6TotalCombined,
			out string? errorMessage)
		{
			dt8PerChannelMin = dt8PerChannelMax = dt6PerChannelMin = dt6PerChannelMax = dt6TotalCombined = 0;
			errorMessage = null;
			if (driverType == 2)
			{
				// DALI
				if (!programInitializer.ProductFeatures.Exists(driverType, driverSubtype))
				{
					errorMessage = $"Tunable White: no DALI product features row for device_type={driverType}, device_subtype={driverSubtype}.";
					return false;
				}
				BaseProductModel.DataModel<DALIExtensionsDMO>? featuresOpt = programInitializer.ProductFeatures.Find<DALIExtensionsDMO>(driverType, driverSubtype);
				// Exists was checked above, so Find is expected to return a value here.
				BaseProductModel.DataModel<DALIExtensionsDMO> features = featuresOpt!.Value;
				dt8PerChannelMin = features.min_current;
				dt8PerChannelMax = features.max_current;
				dt6PerChannelMin = features.extensions.dt6_min_current;
				dt6PerChannelMax = features.extensions.dt6_max_current;
				dt6TotalCombined = features.extensions.dt6_total_current;
				// When several MultiDT6 rows match, the last one in list order wins, so a later,
				// narrower row overrides an earlier one. The firmware is checked as one version
				// against the row's range. For example, firmware 2.12 matches a row from 1.0 to 3.9.
				MultiDT6CurrentsProductList.MultiDT6CurrentsProductItem? multiRow = MultiDT6CurrentsProductList.GetList()
					.Where(x => x.DriverType == driverType
					            && x.DriverSubtype == driverSubtype
					            && (firmwareMajor > x.StartFwMajorVersion || (firmwareMajor == x.StartFwMajorVersion && firmwareMinor >= x.StartFwMinorVersion))
					            && (firmwareMajor < x.EndFwMajorVersion || (firmwareMajor == x.EndFwMajorVersion && firmwareMinor <= x.EndFwMinorVersion)))
					.LastOrDefault();
				// Only the DT6 limits are replaced; DT8 limits always come from the features row.
				if (multiRow != null)
				{
					dt6PerChannelMin = multiRow.DT6MinCurrent;
					dt6PerChannelMax = multiRow.DT6MaxCurrent;
					dt6TotalCombined = multiRow.DT6TotalCurrent;
				}
				return true;
			}
			if (driverType == 1)
			{
				// NFC A
				if (!programInitializer.ProductFeatures.Exists(driverType, driverSubtype))
				{
					errorMessage = $"Tunable White: no NFC‑A product features row for device_type={driverType}, device_subtype={driverSubtype}.";
					return false;
				}
				BaseProductModel.DataModel<NFCAExtensionsDMO>? featuresOpt = programInitializer.ProductFeatures.Find<NFCAExtensionsDMO>(driverType, driverSubtype);
				BaseProductModel.DataModel<NFCAExtensionsDMO> features = featuresOpt!.Value;
				dt8PerChannelMin = features.min_current;
				dt8PerChannelMax = features.max_current;
				dt6PerChannelMin = features.extensions.tw_min_current;
				dt6PerChannelMax = features.extensions.tw_max_current;
				dt6TotalCombined = features.extensions.tw_total_current;
				return true;
			}
			// Limits cannot be resolved for driver types other than 1 and 2.
			errorMessage = $"Tunable White (nfc_data_addr_func_ww_cw): resolve current limits only for NFC DALI and NFC‑A; got device_type={driverType}.";
			return false;
		}

		/// <summary>
		/// Checks the corridor props that are present: enabled and lock_into_corridor_mode must be
		/// 0 or 1, fade_on_time 0–5, on_level_01 to on_level_04 0–100, run_on_time_01 to
		/// run_on_time_03 0–65535, and fade_down_time_01 to fade_down_time_03 0–255. Missing props
		/// are not required, and the first failure is returned.
		/// </summary>
		private CapabilityValidationResult ValidateCorridorParameters(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			string corrErr = NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME;
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var enabled = p.props.FirstOrDefault(x => x.name == "enabled");
			if (enabled != null && enabled.value != 0 && enabled.value != 1)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{corrErr}: enabled is {enabled.value}; allowed 0 or 1.";
				return result;
			}

			var lockInto = p.props.FirstOrDefault(x => x.name == "lock_into_corridor_mode");
			if (lockInto != null && lockInto.value != 0 && lockInto.value != 1)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{corrErr}: lock_into_corridor_mode is {lockInto.value}; allowed 0 or 1.";
				return result;
			}

			var fadeOn = p.props.FirstOrDefault(x => x.name == "fade_on_time");
			if (fadeOn != null && (fadeOn.value < 0 || fadeOn.value > 5))
			{
				result.IsValid = false;
				result.ErrorMessage =
					$"{corrErr}: fade_on_time is {fadeOn.value}; allowed 0–5 (desktop fade-on combo index, 0s…5s).";
				return result;
			}

			for (int level = 1; level <= 4; level++)
			{
				string propName = $"on_level_{level:D2}";
				var onLevelProp = p.props.FirstOrDefault(x => x.name == propName);
				if (onLevelProp != null && (onLevelProp.value < 0 || onLevelProp.value > 100))
				{
					result.IsValid = false;
					result.ErrorMessage = $"{corrErr}: {propName} is {onLevelProp.value}; allowed 0–100 (%).";
					return result;
				}
			}

			// Each index checks its run-on time before its fade-down time, so run_on_time_02 is
			// checked after fade_down_time_01 and before fade_down_time_02.
			for (int idx = 1; idx <= 3; idx++)
			{
				string runName = $"run_on_time_{idx:D2}";
				var run = p.props.FirstOrDefault(x => x.name == runName);
				if (run != null && (run.value < 0 || run.value > 0xFFFF))
				{
					result.IsValid = false;
					result.ErrorMessage =
						$"{corrErr}: {runName} is {run.value}; allowed 0–65535 (seconds per UI).";
					return result;
				}
				string fadeDownName = $"fade_down_time_{idx:D2}";
				var fd = p.props.FirstOrDefault(x => x.name == fadeDownName);
				if (fd != null && (fd.value < 0 || fd.value > 255))
				{
					result.IsValid = false;
					result.ErrorMessage =
						$"{corrErr}: {fadeDownName} is {fd.value}; allowed 0–255 (seconds per UI).";
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// Runs the main memory bank 01 checks, and the light distribution block's checks only if
		/// the main block passes.
		/// </summary>
		private CapabilityValidationResult ValidateMemoryBank01Parameters(NFCConfig cfg)
		{
			CapabilityValidationResult main = ValidateMemoryBank01MainBlock(cfg);
			if (!main.IsValid)
				return main;
			return ValidateMemoryBank01LightDistributionBlock(cfg);
		}

		/// <summary>
		/// Memory Bank 207：所有「已啟用」的儲存體 207 段落（同名參數可多次出現）仍各自驗證；失敗時錯誤訊息帶上 [Section]。
		/// </summary>
		private CapabilityValidationResult ValidateMemoryBank207Parameters(NFCConfig cfg)
		{
			string nfcName = NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME;
			foreach (ParamItemType row in cfg.Params.parameters.Where(p =>
				         p.enabled && !IsExcludedParam(p.name) && p.name == nfcName))
			{
				if (row.props == null || row.props.Count == 0)
					continue;
				// The section is trimmed, so ' Bank A ' labels errors as the name followed by
				// [Bank A]; an empty or blank section adds nothing.
				string sectionSuffix = string.IsNullOrWhiteSpace(row.section)
					? ""
					: " [" + row.section.Trim() + "]";
				string label = nfcName + sectionSuffix;
				CapabilityValidationResult r = ValidateMemoryBank207Row(label, row);
				if (!r.IsValid)
					return r;
			}

			// No enabled rows, or all rows passing, gives a valid result.
			return new CapabilityValidationResult { IsValid = true };
		}

		/// <summary>
		/// Checks one row: the two life props and two temperature byte props accept 255 or 0–253,
		/// and the two starts props accept 65535 or 0–65533. Missing props pass, while 254 and
		/// 65534 are rejected.
		/// </summary>
		private static CapabilityValidationResult ValidateMemoryBank207Row(string label, ParamItemType param)
		{
			var result = new CapabilityValidationResult { IsValid = true };

			string[] bytePropNames =
			{
				"rated_median_useful_life_of_luminaire0",
				"rated_median_useful_life_of_luminaire1",
				"internal_control_gear_reference_temperature0",
				"internal_control_gear_reference_temperature1"
			};
			foreach (string propName in bytePropNames)
			{
				PropItemType? p = param.props.FirstOrDefault(x => x.name == propName);
				if (p == null)
					continue;
				long v = p.value;
				if (v == 255)
					continue;
				if (v < 0 || v > 253)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: {propName} is {v}; allowed MASK (255) or 0–253 (Khrs / °C wire range per desktop).";
					return result;
				}
			}

			string[] starts16PropNames =
			{
				"rated_median_useful_life_of_source_starts0",
				"rated_median_useful_life_of_source_starts1"
			};
			foreach (string propName in starts16PropNames)
			{
				PropItemType? p = param.props.FirstOrDefault(x => x.name == propName);
				if (p == null)
					continue;
				long v = p.value;
				if (v == 65535)
					continue;
				if (v < 0 || v > 65533)
				{
					result.IsValid = false;
					result.ErrorMessage = $"{label}: {propName} is {v}; allowed MASK (65535) or 0–65533 (starts per desktop).";
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// Checks the main memory bank 01 block one prop at a time and returns the first failure.
		/// Numeric strings are limited by size, fixed codes and manufacture dates by set ranges,
		/// power and voltage fields by mask-aware helpers, and the three char-code arrays by token
		/// count and byte format.
		/// </summary>
		private CapabilityValidationResult ValidateMemoryBank01MainBlock(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var gtin = p.props.FirstOrDefault(x => x.name == "luminaire_manufacturer_gtin");
			// Only numeric strings are range-checked; non-numeric or blank text passes here. The
			// limit is 48 bits, 0xFFFFFFFFFFFF = 281474976710655, and a number too long for ulong
			// also fails through TryParse.
			if (gtin != null && !string.IsNullOrWhiteSpace(gtin.arrayValue) && CommonUtils.IsNumeric(gtin.arrayValue.Trim())
			                 && (!ulong.TryParse(gtin.arrayValue.Trim(), out ulong gv)
			                     || gv > 0xFFFFFFFFFFFFUL))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: luminaire_manufacturer_gtin numeric value exceeds 48-bit range (≤ {0xFFFFFFFFFFFFUL}).";
				return result;
			}

			var mfrNum = p.props.FirstOrDefault(x => x.name == "luminaire_manufacturer_number");
			// A numeric string passes unless it cannot be parsed as a ulong, for example when it
			// has more than 20 digits.
			if (mfrNum != null && !string.IsNullOrWhiteSpace(mfrNum.arrayValue)
			                     && CommonUtils.IsNumeric(mfrNum.arrayValue.Trim())
			                     && !ulong.TryParse(mfrNum.arrayValue.Trim(), out _))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: luminaire_manufacturer_number is not a valid numeric string.";
				return result;
			}

			var fmt = p.props.FirstOrDefault(x => x.name == "content_format_id");
			// content_format_id, when present, must be 3 or 4.
			if (fmt != null && fmt.value != 3
			    && fmt.value != 4)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: content_format_id is {fmt.value}; allowed 3 or 4 (desktop format types).";
				return result;
			}

			var luminaireYear = p.props.FirstOrDefault(x => x.name == "luminaire_year_of_manufacture");
			// 255 means unknown; otherwise the value must be 0–99, so 24 passes and 100 fails.
			if (luminaireYear != null && luminaireYear.value != 255
			    && (luminaireYear.value < 0 || luminaireYear.value > 99))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: luminaire_year_of_manufacture is {luminaireYear.value}; allowed 0–99 or 255 (unknown).";
				return result;
			}

			var luminaireWeek = p.props.FirstOrDefault(x => x.name == "luminaire_week_of_manufacture");
			// 255 means unknown; otherwise the week must be 1–53, so week 0 fails.
			if (luminaireWeek != null && luminaireWeek.value != 255
			    && (luminaireWeek.value < 1 || luminaireWeek.value > 53))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: luminaire_week_of_manufacture is {luminaireWeek.value}; allowed 1–53 or 255 (unknown).";
				return result;
			}

			// Each helper returns false with a failing result in outResult; on success, the same
			// result object carries on.
			if (!ValidateMb1OptionalMaskedUshort(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, p, "nominal_input_power", result, out result))
				return result;

			if (!ValidateMb1OptionalMaskedUshort(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, p, "power_at_minimum_dim_level", result, out result))
				return result;

			var minAc = p.props.FirstOrDefault(x => x.name == "nominal_minimum_ac_mains_voltage");
			var maxAc = p.props.FirstOrDefault(x => x.name == "nominal_maximum_ac_mains_voltage");
			// Each voltage is first checked on its own, and values of 65535 or more are treated as
			// the mask.
			if (minAc != null && !ValidateMb1AcVoltageField(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "nominal_minimum_ac_mains_voltage", minAc.value, result, out result))
				return result;

			if (maxAc != null && !ValidateMb1AcVoltageField(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "nominal_maximum_ac_mains_voltage", maxAc.value, result, out result))
				return result;

			// Also bound maximum relative to minimum if both set.
			if (minAc != null && maxAc != null &&
			    minAc.value < 65535 && maxAc.value < 65535 &&
			    maxAc.value < minAc.value)
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: nominal_maximum_ac_mains_voltage ({maxAc.value}) must be >= nominal_minimum_ac_mains_voltage ({minAc.value}).";
				return result;
			}

			var nomLm = p.props.FirstOrDefault(x => x.name == "nominal_light_output");
			// Values of 16777215 or more are treated as the mask and skip the range check; below
			// that, negative values fail.
			if (nomLm != null && nomLm.value < 16777215
			    && (nomLm.value < 0 || nomLm.value > 16777214))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: nominal_light_output is {nomLm.value}; allowed MASK (≥16777215) or 0–16777214 (Lm).";
				return result;
			}

			var cri = p.props.FirstOrDefault(x => x.name == "cri");
			// cri accepts 255 as the mask, or 0–100.
			if (cri != null && cri.value != 255 && (cri.value < 0 || cri.value > 100))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: cri is {cri.value}; allowed MASK (255) or 0–100.";
				return result;
			}

			var cct = p.props.FirstOrDefault(x => x.name == "cct");
			// A cct of 65535 or more counts as the mask; below that it must be 0–17000.
			if (cct != null && cct.value < 65535 && (cct.value < 0 || cct.value > 17000))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: cct is {cct.value}; allowed MASK (≥65535) or 0–17000.";
				return result;
			}

			var ld = p.props.FirstOrDefault(x => x.name == "light_distribution_type");
			// Accepts any single byte value.
			if (ld != null && (ld.value < 0 || ld.value > 255))
			{
				result.IsValid = false;
				result.ErrorMessage = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME}: light_distribution_type is {ld.value}; allowed 0–255.";
				return result;
			}

			var colorArr = p.props.FirstOrDefault(x => x.name == "luminaire_color");
			// When present, luminaire_color must have 24 byte tokens; a missing or blank array
			// passes.
			if (!ValidateMb1CharCodeArray(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "luminaire_color", colorArr?.arrayValue, 24, out string? chk))
			{
				result.IsValid = false;
				result.ErrorMessage = chk ?? NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME + ": luminaire_color array invalid.";
				return result;
			}

			var ident = p.props.FirstOrDefault(x => x.name == "luminaire_identification");
			// luminaire_identification needs 60 tokens, and content below needs 24.
			if (!ValidateMb1CharCodeArray(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "luminaire_identification", ident?.arrayValue, 60, out string? chk2))
			{
				result.IsValid = false;
				result.ErrorMessage = chk2 ?? NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME + ": luminaire_identification array invalid.";
				return result;
			}

			var content = p.props.FirstOrDefault(x => x.name == "content");
			if (!ValidateMb1CharCodeArray(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "content", content?.arrayValue, 24, out string? chk3))
			{
				result.IsValid = false;
				result.ErrorMessage = chk3 ?? NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME + ": content array invalid.";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Checks only the content array of the light distribution block, which needs 24 byte
		/// tokens.
		/// </summary>
		private CapabilityValidationResult ValidateMemoryBank01LightDistributionBlock(NFCConfig cfg)
		{
			var result = new CapabilityValidationResult { IsValid = true };
			ParamItemType? p = cfg.Params.parameters.FirstOrDefault(x =>
				x.enabled && !IsExcludedParam(x.name) && x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME);
			if (p?.props == null || p.props.Count == 0)
				return result;

			var contentLd = p.props.FirstOrDefault(x => x.name == "content");
			if (!ValidateMb1CharCodeArray(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, "content", contentLd?.arrayValue, 24, out string? tChk))
			{
				result.IsValid = false;
				result.ErrorMessage = tChk ?? NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME + ": content array invalid.";
				return result;
			}

			return result;
		}

		/// <summary>
		/// Looks up one optional prop and returns true when it is missing or within range;
		/// otherwise it returns false with a new failing result. Values of 65535 and above are
		/// accepted as the mask.
		/// </summary>
		private static bool ValidateMb1OptionalMaskedUshort(string label, ParamItemType param, string propName, CapabilityValidationResult result, out CapabilityValidationResult outResult)
		{
			outResult = result;
			PropItemType? p = param.props.FirstOrDefault(x => x.name == propName);
			if (p == null)
				return true;
			long v = p.value;
			if (v < 65535 && (v < 0 || v > 65534))
			{
				outResult = new CapabilityValidationResult { IsValid = false, ErrorMessage = $"{label}: {propName} is {v}; allowed MASK (65535) or 0–65534." };
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks one AC mains voltage: 65535 or more is the mask, otherwise it must be 90–480 V
		/// inclusive, so 230 passes and 50 fails. outResult is always a fresh result, valid or not.
		/// </summary>
		private static bool ValidateMb1AcVoltageField(string label, string propName, long v, CapabilityValidationResult a, out CapabilityValidationResult outResult)
		{
			outResult = new CapabilityValidationResult { IsValid = true };
			if (v >= 65535)
				return true;
			if (v < 90 || v > 480)
			{
				outResult = new CapabilityValidationResult { IsValid = false, ErrorMessage = $"{label}: {propName} is {v}; allowed MASK (≥65535) or 90–480 (V)." };
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks a comma-separated list of hex byte tokens, such as '0x41, 0x42' for two bytes.
		/// Blank input passes. Empty entries are dropped and tokens trimmed before counting, so a
		/// trailing comma adds no token. Each token needs a 0x or 0X prefix and one or two hex
		/// digits.
		/// </summary>
		private static bool ValidateMb1CharCodeArray(string label, string propName, string? arrayValue, int expectedCount, out string? error)
		{
			error = null;
			if (string.IsNullOrWhiteSpace(arrayValue))
				return true;
			string[] parts = arrayValue!.Trim().Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			if (parts.Length != expectedCount)
			{
				error = $"{label}: {propName} has {parts.Length} char-code tokens; expected {expectedCount}.";
				return false;
			}
			foreach (string part in parts)
			{
				if (!part.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				{
					error = $"{label}: {propName} token '{part}' must be 0xNN hex.";
					return false;
				}
				string hex = part[2..];
				// '0x' alone and '0x123' are rejected here, before any parsing.
				if (hex.Length == 0 || hex.Length > 2)
				{
					error = $"{label}: {propName} token '{part}' must be one byte (0x00–0xFF).";
					return false;
				}
				// HexNumber parsing rejects characters such as 'G'; with at most two digits, the
				// value always falls in 0–255.
				if (!int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out int b) || b < 0 || b > 255)
				{
					error = $"{label}: {propName} token '{part}' is not a valid byte.";
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Accepts DALI short addresses 0–63 or 255; values 64–254 fail.
		/// </summary>
		private static bool IsValidDaliShortAddressOrUnaddressed(long value)
		{
			return (value >= 0 && value <= 63) || value == 255L;
		}

		/// <summary>
		/// Reads the capability options block from the tag, turns it into NfcDeviceCapabilities for
		/// the tag's type and subtype, and checks every config parameter with
		/// NfcXmlCapabilityChecker. Warnings are printed and logged but do not block writing, and
		/// only the first error is returned. An empty capability read fails.
		/// </summary>
		private CapabilityValidationResult ValidateDeviceCapabilities(
ReaderModule readerModule,
nint pTag,
ProgramInitializer programInitializer,
NFCConfig cfg, 
int driverType, 
int driverSubtype)
		{
			var result = new CapabilityValidationResult { IsValid = true };

			// 讀取設備 Capabilities
			var capabilitiesData = readerModule.ReadDataByPropName(pTag, programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME);
			if (capabilitiesData.Count == 0)
			{
				result.IsValid = false;
				result.ErrorMessage = "Failed to read device capabilities.";
				return result;
			}

			// 轉換為 PropItemType 列表
			var capabilityProps = capabilitiesData.Select(x => new PropItemType
			{
				name = x.name,
				value = x.value
			}).ToList();

			// 創建設備 Capabilities 對象
			var deviceCapabilities = NfcDeviceCapabilities.FromCapabilityProps(capabilityProps, driverType, driverSubtype);

			// 使用統一的驗證方法（與 Desktop 保持一致）
			var validationResult = NfcXmlCapabilityChecker.Validate(cfg.Params.parameters, deviceCapabilities);

			// 輸出警告（不阻止寫入）
			foreach (var warning in validationResult.Warnings)
			{
				Console.ForegroundColor = ConsoleColor.DarkYellow;
				Console.WriteLine("WARNING: " + warning);
				Console.ResetColor();
				AddLog("WARNING: " + warning);
			}

			// 輸出错誤（阻止寫入）
			if (validationResult.HasErrors)
			{
				result.IsValid = false;
				result.ErrorMessage = validationResult.Errors[0];
				return result;
			}

			return result;
		}

		/// <summary>
		/// Below config won't going to write
		/// Programming Command, BLE downgrade not allow downgrade and Device capability
		/// </summary>
		/// <param name="paramName"></param>
		/// <returns></returns>
		private bool IsExcludedParam(string paramName)
		{
			// Six names are excluded. Besides keeping them out of the write loop and the progress
			// count, this filter is part of each validator's parameter lookup. The two dirty byte
			// blocks are written separately after the loop.
			return paramName == NFCDataNames.NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME ||
			       paramName == NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME ||
			       paramName == NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME ||
			       paramName == NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION ||
			       paramName == NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME ||
				   paramName == NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME;
		}

		/// <summary>
		/// Bugfix for SMART-2707
		/// </summary>
		/// <param name="readerModule"></param>
		/// <param name="pTag"></param>
		/// <returns></returns>
		private bool WriteDirtyBytes(ReaderModule readerModule, nint pTag, ProgramInitializer programInitializer)
		{
			// Writes dirty_bytes_bits = 1 to the dirty bytes block through the channel's mapping.
			// A false write result or any exception gives false, which marks programming as
			// failed.
			bool result = true;
			try
			{
				var props = new List<PropJsonType>
				{
					new PropJsonType
					{
						propName = "dirty_bytes_bits",
						value = 1
					}
				};

				result = readerModule.WriteDataByPropName(
					pTag,
					programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr,
					NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME,
					props
				);
			}
			catch
			{
				return false;
			}

			return result;
		}

		/// <summary>
		/// Writes four fixed byte values to dirty_bytes_check_00 through dirty_bytes_check_03 in
		/// one call. Run calls it only after WriteDirtyBytes succeeds; a false result or an
		/// exception returns false.
		/// </summary>
		private bool WriteDirtyBytesCheck(ReaderModule readerModule, nint pTag, ProgramInitializer programInitializer)
		{
			bool result = true;
			try
			{
				var props = new List<PropJsonType>
				{
					new PropJsonType
					{
						propName = "dirty_bytes_check_00",
						value = 0xAA
					},
					new PropJsonType
					{
						propName = "dirty_bytes_check_01",
						value = 0x55
					},
					new PropJsonType
					{
						propName = "dirty_bytes_check_02",
						value = 0x5A
					},
					new PropJsonType
					{
						propName = "dirty_bytes_check_03",
						value = 0xA5
					}
				};

				result = readerModule.WriteDataByPropName(
					pTag,
					programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr,
					NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME,
					props
				);
			}
			catch
			{
				return false;
			}

			return result;
		}
		#endregion
	}
}
