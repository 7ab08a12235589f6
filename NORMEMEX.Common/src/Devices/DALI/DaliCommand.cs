using System.Linq;
using static NORMEMEX.Common.Devices.DALI.DaliDevType;

namespace NORMEMEX.Common.Devices.DALI
{
	/// <summary>
	/// Represents a DALI command with its associated properties and behavior.
	/// </summary>
	public class DaliCommand
	{
		/// <summary>
		/// Defines the repeat options for a DALI command.
		/// </summary>
		public enum CommandRepeatOptions : int
		{
			/// <summary>
			/// The command is sent only once.
			/// </summary>
			ONE_TIME = 0x00000000,

			/// <summary>
			/// The command is sent once with DTR0.
			/// </summary>
			DTR0_ONE_TIME = 0x00000001 << 4,

			/// <summary>
			/// The command is sent repeatedly.
			/// </summary>
			REPEAT = 0x00000002 << 4,

			/// <summary>
			/// The command is sent repeatedly with DTR0.
			/// </summary>
			DTR0_REPEAT = 0x00000003 << 4
		}

		/// <summary>
		/// The data transfer registers past DTR2; each value is the special command (first frame
		/// byte) that carries the register's data byte, following DTR0 0xA3, DTR1 0xC3, DTR2 0xC5
		/// and skipping WRITE MEMORY LOCATION 0xC7/0xC9.
		/// </summary>
		public enum DeviceTypeCommands : byte
		{
			Data_Transfer_Register4 = 0xCB,
			Data_Transfer_Register5 = 0xCD,
			Data_Transfer_Register6 = 0xCF,
			Data_Transfer_Register7 = 0xD1
		}

		/// <summary>
		/// Known values for TypeName. GetDefaultList matches entries against these by exact string
		/// comparison.
		/// </summary>
		public static readonly string DALI_COMMAND_TYPE_DALI = "DALI";
		public static readonly string DALI_COMMAND_TYPE_DAP = "DAP";
		public static readonly string DALI_COMMAND_TYPE_UNDEFINED = "UNDEFINED";
		public static readonly string DALI_COMMAND_TYPE_SPECIAL = "SPECIAL";
		public static readonly string DALI_COMMAND_TYPE_APPEXTDT1 = "AppExtDT1";
		public static readonly string DALI_COMMAND_TYPE_APPEXTDT6 = "AppExtDT6";
		public static readonly string DALI_COMMAND_TYPE_APPEXTDT8 = "AppExtDT8";
		public static readonly string DALI_COMMAND_TYPE_APPEXTDT = "AppExtDT";
		public static readonly string DALI_COMMAND_TYPE_DALI24 = "DALI24";
		public static readonly string DALI_COMMAND_TYPE_UNDEFINED_32 = "UNDEFINED 32";
		public static readonly string DALI_COMMAND_TYPE_EXTENDED_DALI = "eDALI";

		/// <summary>
		/// Gets or sets the value of the DALI command.
		/// </summary>
		public byte CommandData { get; set; } = 0;

		/// <summary>
		/// Gets or sets the name of the DALI command used in GUI.
		/// </summary>
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the type of the DALI command.
		/// </summary>
		public string TypeName { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the device type of the gear the command is associated with.
		/// </summary>
		public DevTypeEnumeration GearType = DevTypeEnumeration.UNKNOWN;

		/// <summary>
		/// Gets or sets the ID of the system.
		/// </summary>
		public int SystemId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the command needs [DATA] input.
		/// </summary>
		public bool WithValue { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether DTR0 is used with this command.
		/// </summary>
		public bool WithDTR0 { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether DTR1 is used with this command.
		/// </summary>
		public bool WithDTR1 { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether DTR2 is used with this command.
		/// </summary>
		public bool WithDTR2 { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether the command expects an answer.
		/// </summary>
		public bool WithAnswer { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether the command should be sent twice.
		/// </summary>
		public bool SendTwice { get; set; } = false;

		/// <summary>
		/// Returns a clone of the current DaliCommand object.
		/// </summary>
		/// <returns>A clone of the current DaliCommand object.</returns>
		public object Clone()
		{
			return new DaliCommand()
			{
				CommandData = CommandData,
				SystemId = SystemId,
				Name = Name,
				TypeName = TypeName,
				GearType = GearType,
				WithValue = WithValue,
				WithDTR0 = WithDTR0,
				WithDTR1 = WithDTR1,
				WithDTR2 = WithDTR2,
				WithAnswer = WithAnswer,
				SendTwice = SendTwice
			};
		}

		/// <summary>
		/// Retrieves the default list of DALI commands based on the specified gear type.
		/// </summary>
		/// <param name="gearType">The type of gear to retrieve the default command list for.</param>
		/// <returns>A list of DALI commands that correspond to the specified gear type.</returns>
		public static List<DaliCommand> GetDefaultList(DevTypeEnumeration gearType)
		{
			List<DaliCommand> list = new();
			// Base entries are the ones whose type starts with "DALI+", compared
			// case-insensitively. They are cloned first and their "+" is then turned into a space.
			// Without the clone, the rename would also rewrite the shared DataList entries.
			list.AddRange(DaliCommandIDs.DataList.Where(x => x.TypeName.ToUpper().StartsWith("DALI+")).Select(x => (DaliCommand)x.Clone()));
			list.ForEach((x) => x.TypeName = x.TypeName.Replace("+", " "));
			if (gearType == DevTypeEnumeration.SELF_CONTAINED_EMERGENCY)
			{
				// These entries are not cloned. Setting GearType here changes the shared DataList
				// objects themselves, so the change persists for later callers.
				List<DaliCommand> cmdList = DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_APPEXTDT1).ToList();
				cmdList.ForEach((x) => x.GearType = gearType);
				list.AddRange(cmdList);
			}
			if (gearType == DevTypeEnumeration.LED_LAMP)
			{
				// The list gets fresh query results from DataList, not cmdList. It holds the same
				// shared objects, though, so they still carry the GearType just set.
				List<DaliCommand> cmdList = DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_APPEXTDT6).ToList();
				cmdList.ForEach((x) => x.GearType = gearType);
				list.AddRange(DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_APPEXTDT6));
			}
			if (gearType == DevTypeEnumeration.COLOUR)
			{
				List<DaliCommand> cmdList = DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_APPEXTDT8).ToList();
				cmdList.ForEach((x) => x.GearType = gearType);
				list.AddRange(DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_APPEXTDT8));
			}
			// Special commands are always appended last, whatever the gear type, and are added
			// uncloned. An UNKNOWN or other gear type gets only the base and special entries.
			list.AddRange(DaliCommandIDs.DataList.Where(x => x.TypeName == DALI_COMMAND_TYPE_SPECIAL));
			return list;
		}
	}
}
