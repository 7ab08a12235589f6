/*
 * Lists the reader devices that are currently plugged in as an ID/Name table, or prints a red hint
 * when there are none. AddArgs creates a native USB reader handle and records --help. Exit
 * destroys that handle, and help output short-circuits Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;

using static NORMEMEX.Common.Reader.NativeReader;

namespace NORMEMEX.Common.Programs
{
	public class InterfacesProgram : IProgram
	{
		#region Private variables
		private bool hasHelp = false;
		private IntPtr _ReaderPtr = IntPtr.Zero;
		#endregion


		#region Public interface implementations
		public bool AddArgs(Args args)
		{
			// Kept in a field so Exit can release it. Run gets its device list from GetDeviceList
			// and does not pass this handle.
			_ReaderPtr = NativeReader.Init(HwPortType.USB_PORT);
			args.ArgObjects.ForEach(arg =>
			{
				if (arg.Name == "help")
				{
					this.hasHelp = true;
				}
			});

			return true;
		}
		public void Exit()
		{
			// Skips Destroy while the handle is still zero, for example when Exit runs without a
			// prior AddArgs.
			if (_ReaderPtr != IntPtr.Zero)
			{
				Destroy(_ReaderPtr);
			}
		}

		public void Help()
		{
			Console.ForegroundColor = ConsoleColor.Green;
			Console.WriteLine("Interfaces program is listing the current devices which have been pluged in.");
			Console.ResetColor();
		}

		public async Task Run()
		{
			if (hasHelp)
			{
				this.Help();
				return;
			}

			var devices = GetDeviceList();

			// An empty list prints guidance and returns, so an empty table is never printed.
			if (devices.Count == 0)
			{
				DisplayNoInterfaces();
				return;
			}

			DisplayInterfacesInfo(devices);
		}

		#endregion

		#region Private methods
		private void DisplayInterfacesInfo(List<DeviceInfoType> deviceInfos)
		{
			Console.ForegroundColor = ConsoleColor.Green;
			Console.WriteLine("Found {0} interfaces: ", deviceInfos.Count);


			var table = new TablePrinter(new[] { "ID", "Name" });
			// Reset after the count line, so only that line is green and the table prints in the
			// default color.
			Console.ResetColor();

			deviceInfos.ForEach(x =>
			{
				// The two values follow the header order: ID first, then Name.
				table.AddRow(new object[] { x.DeviceID, x.DeviceName });
			});

			table.Print();

		}

		private void DisplayNoInterfaces()
		{
			Console.ForegroundColor = ConsoleColor.DarkRed;
			Console.WriteLine("No suitable devices found, please plug the FEIG reader(CPR30) to continue.");
			Console.ResetColor();
		}
		#endregion
	}
}
