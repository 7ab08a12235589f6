/*
 * Reads the first tag seen by a USB reader and passes it to Common.DetectDriver, which handles the
 * product information for that tag. AddArgs must run before Run: it creates the reader handle and
 * records the --interface and --help flags. Run then reloads the product database and memory
 * layout mapping, connects to the chosen device, activates the IDENT mapping and polls for tags.
 */
using System;
using System.Threading.Tasks;

using NORMEMEX.Common.Reader;

using static NORMEMEX.Common.Reader.NativeReader;

namespace NORMEMEX.Common.Programs
{
	public class InfoProgram : IProgram
	{
		private uint deviceID = 0;
		private bool hasHelp = false;

		ProgramInitializer programInitializer = new ProgramInitializer();
		nint pReader = IntPtr.Zero;

		public bool AddArgs(Args args)
		{
			// The handle is created even when only help is requested; Run depends on it being set
			// before Connect.
			pReader = Init(HwPortType.USB_PORT);

			args.ArgObjects.ForEach(arg =>
			{
				if (arg.Name == "interface")
				{
					// Convert.ToUInt32 throws on a non-numeric or negative value such as
					// "--interface=abc"; without the flag the device ID stays 0.
					this.deviceID = Convert.ToUInt32(arg.Value);
				}
				else if (arg.Name == "help")
				{
					this.hasHelp = true;
				}
			});

			return true;
		}

		public void Exit()
		{
			programInitializer.MemLayoutMappingInstance.Destroy();
		}

		public void Help()
		{
			var usages = new Usages("Read the product and display the infos: GTIN, Product Name and etc.");


			usages.Add(new Usages.Info
			{
				Name = "--interface=xxxxx",
				Description = "(Optional) Select special interface."
			});

			usages.Print();
		}

		public async Task Run()
		{
			if (hasHelp)
			{
				this.Help();
				return;
			}

			// Both loads already ran in the ProgramInitializer constructor, and running them again
			// lets Run stop when either fails. Because of short-circuiting, InitMapping is skipped
			// if InitProductDB fails.
			if (!programInitializer.InitProductDB() || !programInitializer.InitMapping())
				return;


			var connectRet = Connect(pReader, deviceID);
			if (connectRet != ConnectStatusCode.CONNECTED)
			{
				Console.ForegroundColor = ConsoleColor.DarkRed;
				Console.WriteLine("Connect to {0} failure!", deviceID);
				Console.ResetColor();
				return;
			}

			programInitializer.MemLayoutMappingInstance.Activate(Products.MemoryLayoutMapping.MappingType.IDENT);

			var readerModule = new Reader.ReaderModule();

			// Polls once per second with no limit. Only the first scanned tag is used, and the
			// loop ends after the first tag whose pointer is non-zero.
			while (true)
			{
				var tags = ScanTags(pReader);
				if (tags.Count > 0)
				{
					var pTag = GetTag(pReader, tags[0]);
					if (tags.Count > 0 && pTag != IntPtr.Zero)
					{
						Common.DetectDriver(pTag, programInitializer, readerModule);
						break;
					}
				}

				await Task.Delay(1000);
			}
		}
	}
}
