/*
 * Holds the numeric codes used to build or decode DALI traffic: memory bank numbers and their
 * sizes, address-field kinds, addressing flags, opcodes for device types 1, 6 and 8 and for
 * control devices, and DTR0 selectors for colour queries. The types declare no methods, so only
 * the values carry meaning. DALIMemoryBankSize reuses the member names of DALIMemoryBankIndex for
 * only some banks: AOC_MB18 is bank 18 with size 10, while banks 1 and 201 to 207 have no size
 * entry. DaliAddressType is a set of exclusive codes from -1 to 7, not combinable flags.
 */
namespace NORMEMEX.Common.Devices.DALI
{
	/// <summary>
	/// CORRIDOR_MB123 and CORRIDOR_AND_INTERNAL_VERSION_MB123 both equal 123, so turning the number
	/// 123 back into a name returns only one of them; compare these members by value, not by name.
	/// </summary>
	public enum DALIMemoryBankIndex
	{
        /// AOC模块 | N/A 
        AOC_MB18 = 18,      
        /// CLO模块 | N/A 
		CLO_MB14 = 14,
		/// DC紧急灯模块 | N/A 
		DC_EMERGENCY_MB69 = 69,
		/// 走廊模块 | 走廊模块
		CORRIDOR_MB123 = 123,
		/// Luminaire | Luminaire
		LUMINAIRE_DATA_PART_251_MB_01 = 1,
		/// 走廊模块 | 走廊模块, 驱动芯片内部参数
        CORRIDOR_AND_INTERNAL_VERSION_MB123 = 123,

		// ZN42235-1 Luminaire扩展模块 
		/// 电源参数 | DALI Gear, Integrated power supply, Part 250
		INTEGRATED_POWER_SUPPLY_DALI_PART_250_MB_201 = 201,
		/// 电能指标 | DALI Gear, Energy data, Part 252
		ENERGY_DATA_DALI_PART_252_MB_202 = 202,
        /// DALI Gear, Energy data, Part 252
        ENERGY_DATA_DALI_PART_252_MB_203 = 203,
        /// DALI Gear, Energy data, Part 252
        ENERGY_DATA_DALI_PART_252_MB_204 = 204,
		/// DALI Gear, DALI Gear - Part 253 - Diagnostics & Maintenance
		DIAGNOSTIC_DRIVER_DATA_DALI_PART_253_MB_205 = 205,
        /// DALI Gear, DALI Gear - Part 253 - Diagnostics & Maintenance
        DIAGNOSTIC_LIGHT_SOURCE_DATA_DALI_PART_253_MB_206 = 206,
        /// DALI Gear, DALI Gear - Part 253 - Diagnostics & Maintenance
        DIAGNOSTIC_LUMINAIRE_DATA_DALI_PART_253_MB_207 = 207,

		// ZN42230-1 要求的memory bank
		/// DALI Gear, Luminaire temperature protection, Part 251
		LUMINAIRE_TEMPERATURE_PROTECTION_MB_19 = 19,
		/// DALI Gear, AC Amplitude dimming, Part 251
		AC_AMPLITUDE_DIMMING_MB_20 = 20,
		/// DALI Gear, Luminaire end-of-life, Part 251
		LUMINAIRE_END_OF_LIFE_MB_21 = 21,
		/// DALI Gear, Night Energy Saving Mode, Part 251.
		NIGHT_ENERGY_SAVING_MODE_MB_22 = 22,
	}

    /// <summary>
    /// DALI 存储区的每bank的大小 
    /// </summary>
    public enum DALIMemoryBankSize
    {
        // AOC
        AOC_MB18 = 10,
        // CLO
        CLO_MB14 = 37,
        // DC EMGERNECY
        DC_EMERGENCY_MB69 = 21,
        // 走廊模块和内部参数, N/A
        CORRIDOR_AND_INTERNAL_VERSION_MB123 = 30,

		// ZN42230-1 要求的memory bank
		/// DALI Gear, Luminaire temperature protection, Part 251
		LUMINAIRE_TEMPERATURE_PROTECTION_MB_19 = 14,
		/// DALI Gear, AC Amplitude dimming, Part 251
		AC_AMPLITUDE_DIMMING_MB_20 = 9,
		/// DALI Gear, Luminaire end-of-life, Part 251
		LUMINAIRE_END_OF_LIFE_MB_21 = 6,
		/// DALI Gear, Night Energy Saving Mode, Part 251.
		NIGHT_ENERGY_SAVING_MODE_MB_22 = 20,
    }
    /// <summary>
    /// 定义DALI转发命令中地址域的类型
    /// </summary>
	public enum DaliAddressType
	{
        /// <summary>
        /// 无
        /// </summary>
        NONE = -1,
        /// <summary>
        /// 广播
        /// </summary>
		ALL = 0,
		/// <summary>
		/// 广播亮度组
		/// </summary>
		GROUP = 0x01,
		/// <summary>
		/// 小地址
		/// </summary>
		SHORT_ADDRESS = 0x02,
        /// <summary>
        /// 未被编址的地址
        /// </summary>
        UNADDRESSED = 0x03,
		/// <summary>
		/// 特殊命令
		/// </summary>
        SPECIAL_COMMAND = 0x04,
        /// <summary>
        /// 直接设定功率
        /// </summary>
        DAPC = 0x05,
        /// <summary>
        /// 保留
        /// </summary>
        RESERVED = 0x06,
        /// <summary>
        /// 未知
        /// </summary>
        UNKNOWN = 0x07
    }
	/// <summary>
	/// Each member is a distinct bit (1, 2, 4, 8), so modes can be joined with | and tested with
	/// &amp;. For example, Broadcast | ShortAddress is 0x05; with no Flags attribute, ToString on
	/// such a combination prints the number 5 rather than member names.
	/// </summary>
	public enum AddressMode : uint
	{
        /// <summary>
        /// 广播
        /// </summary>
        Broadcast = 0x01,
		/// <summary>
		/// 亮度组
		/// </summary>
		Group = 0x02,
		/// <summary>
		/// 短地址
		/// </summary>
		ShortAddress = 0x04,
        /// <summary>
        /// 特殊性
        /// </summary>
        Special = 0x08
    }

    /// <summary>
    /// These are three exclusive choices numbered 0 to 2; they are not bits and are not meant to be
    /// combined.
    /// </summary>
    public enum DALIAddressingOptions
	{
		SYSTEM_EXISTED = 0,
		SYSTEM_EXTENSION = 1,
		NEW_INITIZLIZATION = 2
	}
	/// <summary>
	/// Device type 1 opcodes fall in the range 224 to 254, and 241 has no member. The same numbers
	/// appear in DaliDT6GearCommands and DaliDT8GearCommands, where 224 is a different command in
	/// each, so a value only identifies a command together with the device type it is sent for.
	/// </summary>
	public enum DaliDT1GearCommands
	{
		DT1_REST = 224,
		DT1_INHIBIT = 225,
		DT1_RE_LIGHT_OR_RESET_INHIBIT = 226,
		DT1_REQUEST_FUNCTION_TEST = 227,
		DT1_REQUEST_DURATION_TEST = 228,
		DT1_STOP_TEST = 229,
		DT1_RESET_FUNCTION_TEST_DONE_FLAG = 230,
		DT1_RESET_DURATION_TEST_DONE_FLAG = 231,
		DT1_RESET_LAMP_TIME = 232,
		DT1_STORE_EMERGENCY_LEVEL = 233,
		DT1_STORE_TEST_DELAY_TIME_HIGH_BYTE = 234,
		DT1_STORE_TEST_DELAY_TIME_LOW_BYTE = 235,
		DT1_STORE_FUNCTION_TEST_INTERVAL = 236,
		DT1_STORE_DURATION_TEST_INTERVAL = 237,
		DT1_STORE_TEST_EXECUTION_TIMEOUT = 238,
		DT1_STORE_PROLONG_TIME = 239,
		DT1_START_IDENTIFICATION = 240,
		DT1_SELECTED_VARIABLE = 242,
		DT1_QUERY_DURATION_TEST_RESULT = 243,
		DT1_QUERY_LAMP_EMERGENCY_TIME = 244,
		DT1_QUERY_LAMP_TOTAL_OPERATION_TIME = 245,
		DT1_QUERY_EMERGENCY_LEVEL = 246,
		DT1_QUERY_EMERGENCY_PHYSICAL_MIN_LEVEL = 247,
		DT1_QUERY_EMERGENCY_PHYSICAL_MAX_LEVEL = 248,
		DT1_QUERY_RATED_DURATION = 249,
		DT1_QUERY_EMERGENCY_MODE = 250,
		DT1_QUERY_FEATURES = 251,
		DT1_QUERY_FAILURE_STATUS = 252,
		DT1_QUERY_EMERGENCY_STATUS = 253,
		DT1_PERFORM_SELECTED_FUNCTION = 254
	}
	/// <summary>
	/// One enum holds several separate numbering spaces: device commands, per-instance-type
	/// commands, feature commands and the 0xC1xx special commands. Values repeat across these
	/// groups; 16 is Reset, Insttype2SetReportTimer and FeatureActivateFeedback. A cast from a
	/// number therefore picks one of those names arbitrarily, so compare values only within the
	/// group being sent.
	/// </summary>
	public enum DaliDeviceCommands
	{
		IdentifyDevice = 0,
		ResetPowerCycleSeen = 1,
		BlockedBy333FeatureCommand = 11,
		Reset = 16,
		ResetMemoryBank = 17,
		SetShortAddress = 20,
		EnableWriteMemory = 21,
		EnableApplicationController = 22,
		DisableApplicationController = 23,
		SetOperatingMode = 24,
		AddToDeviceGroups0_15 = 25,
		AddToDeviceGroups16_31 = 26,
		RemoveFromDeviceGroups0_15 = 27,
		RemoveFromDeviceGroups16_31 = 28,
		StartQuiescentMode = 29,
		StopQuiescentMode = 30,
		EnablePowerCycleNotification = 31,
		DisablePowerCycleNotification = 32,
		SavePersistentVariables = 33,
		/// <summary>
		/// In this group the query commands run from 48 to 73, apart from the later 132, 142 and
		/// 143.
		/// </summary>
		QueryDeviceStatus = 48,
		QueryApplicationControllerError = 49,
		QueryInputDeviceError = 50,
		QueryMissingShortAddress = 51,
		QueryVersionNumber = 52,
		QueryNumberOfInstances = 53,
		QueryContentDtr0 = 54,
		QueryContentDtr1 = 55,
		QueryContentDtr2 = 56,
		QueryRandomAddressH = 57,
		QueryRandomAddressM = 58,
		QueryRandomAddressL = 59,
		/// <summary>
		/// In DALI this reads the memory location selected by DTR1 (bank) and DTR0 (offset), which
		/// are loaded with the Dtr1 and Dtr0 special commands below; the bank numbers are the ones
		/// in DALIMemoryBankIndex.
		/// </summary>
		ReadMemoryLocation = 60,
		QueryApplicationControlEnabled = 61,
		QueryOperatingMode = 62,
		QueryManufacturerSpecificMode = 63,
		QueryQuiescentMode = 64,
		QueryDeviceGroups0_7 = 65,
		QueryDeviceGroups8_15 = 66,
		QueryDeviceGroups16_23 = 67,
		QueryDeviceGroups24_31 = 68,
		QueryPowerCycleNotification = 69,
		QueryDeviceCapabilities = 70,
		QueryExtendedVersionNumber = 71,
		QueryResetState = 72,
		QueryApplicationControllerAlwaysActive = 73,
		/// <summary>
		/// The values 97 and 132 here equal Insttype0SetEventPriority and
		/// Insttype0QueryEventPriority, just as 142 and 143 equal the Insttype0 feature-type
		/// queries.
		/// </summary>
		SetEventPriority = 97,
		QueryEventPriority = 132,
		QueryFeatureType = 142,
		QueryNextFeatureType = 143,

		/// <summary>
		/// Instance commands restart at 0, so this member equals IdentifyDevice. Each instance type
		/// gets its own block of 16 values: type 1 uses 0 to 15, type 2 uses 16 to 31, type 3 uses
		/// 32 to 47 and type 4 uses 48 to 63.
		/// </summary>
		Insttype1SetShortTimer = 0,
		Insttype1SetDoubleTimer = 1,
		Insttype1SetRepeatTimer = 2,
		Insttype1SetStuckTimer = 3,
		Insttype1QueryShortTimer = 10,
		Insttype1QueryShortTimerMin = 11,
		Insttype1QueryDoubleTimer = 12,
		Insttype1QueryDoubleTimerMin = 13,
		Insttype1QueryRepeatTimer = 14,
		Insttype1QueryStuckTimer = 15,
		Insttype2SetReportTimer = 16,
		Insttype2SetDeadtimeTimer = 17,
		Insttype2QueryDeadtimeTimer = 29,
		Insttype2QueryReportTimer = 30,
		Insttype2QuerySwitch = 31,
		Insttype3CatchMovement = 32,
		Insttype3SetHoldTimer = 33,
		Insttype3SetReportTimer = 34,
		Insttype3SetDeadtimeTimer = 35,
		Insttype3CancelHoldTimer = 36,
		Insttype3QueryDeadtimeTimer = 44,
		Insttype3QueryHoldTimer = 45,
		Insttype3QueryReportTimer = 46,
		Insttype3QueryCatching = 47,
		/// <summary>
		/// The type 4 block starts at 48, which is the same value as QueryDeviceStatus.
		/// </summary>
		Insttype4SetReportTimer = 48,
		Insttype4SetHysteresis = 49,
		Insttype4SetDeadtimeTimer = 50,
		Insttype4SetHysteresisMin = 51,
		Insttype4QueryHysteresisMin = 60,
		Insttype4QueryDeadtimeTimer = 61,
		Insttype4QueryReportTimer = 62,
		Insttype4QueryHysteresis = 63,
		/// <summary>
		/// Commands common to all instance types sit at 97 to 104 and 128 to 146, the same values
		/// as several device-level commands above.
		/// </summary>
		Insttype0SetEventPriority = 97,
		Insttype0EnableInstance = 98,
		Insttype0DisableInstance = 99,
		Insttype0SetOrimaryInstanceGroup = 100, 
		Insttype0SetInstanceGroup1 = 101,
		Insttype0SetInstanceGroup2 = 102,
		Insttype0SetEventScheme = 103,
		Insttype0SetEventFilter = 104,
		Insttype0QueryInstanceType = 128,
		Insttype0QueryResolution = 129,
		Insttype0QueryInstanceError = 130,
		Insttype0QueryInstanceStatus = 131,
		Insttype0QueryEventPriority = 132,
		Insttype0QueryInstanceEnabled = 134,
		Insttype0QueryPrimaryInstanceGroup = 136,
		Insttype0QueryInstanceGroup1 = 137,
		Insttype0QueryInstanceGroup2 = 138,
		Insttype0QueryEventScheme = 139,
		Insttype0QueryInputValue = 140, 
		Insttype0QueryInputValueLatch = 141,
		Insttype0QueryFeatureType = 142,
		Insttype0QueryNextFeatureType = 143,
		Insttype0QueryEventFilter0_7 = 144,
		Insttype0QueryEventFilter8_15 = 145,
		Insttype0QueryEventilter_16_23 = 146,

		/// <summary>
		/// Feature commands form a third numbering space that again starts at 0, so they overlap
		/// both the device commands and the instance commands.
		/// </summary>
		FeatureSetManualConfiguration103 = 0,
		FeatureSetNanualConfiguration3xx = 1,
		FeatureSetManualConfigurationFeature3xx = 2,
		FeatureQueryManualConfigurationCapabilityFeature3xx = 9,
		FeatureQueryManualConfigurationFeature3xx = 10,
		FeatureQueryAnyManualConfigurationEnabled = 11,
		FeatureQueryNanualConfigurationCapability103 = 12,
		FeatureQueryNanualConfigurationCapability3xx = 13,
		FeatureQueryNanualConfiguration103 = 14,
		FeatureQueryNanualConfiguration3xx = 15,
		FeatureActivateFeedback = 16,
		FeatureStopFeedback = 17,
		FeatureSetFeedbackTiming = 18,
		FeatureSetActiveFeedbackBrightness = 19,
		FeatureSetActiveFeedbackColour = 20,
		FeatureSetInactiveFeedbackBrightness = 21,
		FeatureSetInactiveFeedbackColour = 22,
		FeatureSetActiveFeedbackVolume = 23,
		FeatureSetActiveFeedbackPitch = 24,

		FeatureQueryActiveFeedbackPitch = 39,
		FeatureQueryActiveFeedbackVolume = 40,
		FeatureQueryInactiveFeedbackColour = 41,
		FeatureQueryInactiveFeedbackBrightness = 42,
		FeatureQueryActiveFeedbackColour = 43,
		FeatureQueryActiveFeedbackBrightness = 44,
		FeatureQueryFeedbackTiming = 45,
		FeatureQueryFeedbackActive = 46,
		FeatureQueryFeedbakCapability = 47,

		/// <summary>
		/// The instance group number is the value minus 48: group 0 is 48, group 5 is 53 and group
		/// 31 is 79.
		/// </summary>
		FeatureSelectFeedbackInstanceGroup0 = 48 ,
		FeatureSelectFeedbackInstanceGroup1 = 49 ,
		FeatureSelectFeedbackInstanceGroup2 = 50 ,
		FeatureSelectFeedbackInstanceGroup3 = 51 ,
		FeatureSelectFeedbackInstanceGroup4 = 52 ,
		FeatureSelectFeedbackInstanceGroup5 = 53 ,
		FeatureSelectFeedbackInstanceGroup6 = 54 ,
		FeatureSelectFeedbackInstanceGroup7 = 55 ,
		FeatureSelectFeedbackInstanceGroup8 = 56 ,
		FeatureSelectFeedbackInstanceGroup9 = 57 ,
		FeatureSelectFeedbackInstanceGroup10 = 58,
		FeatureSelectFeedbackInstanceGroup11 = 59,
		FeatureSelectFeedbackInstanceGroup12 = 60,
		FeatureSelectFeedbackInstanceGroup13 = 61,
		FeatureSelectFeedbackInstanceGroup14 = 62,
		FeatureSelectFeedbackInstanceGroup15 = 63,
		FeatureSelectFeedbackInstanceGroup16 = 64,
		FeatureSelectFeedbackInstanceGroup17 = 65,
		FeatureSelectFeedbackInstanceGroup18 = 66,
		FeatureSelectFeedbackInstanceGroup19 = 67,
		FeatureSelectFeedbackInstanceGroup20 = 68,
		FeatureSelectFeedbackInstanceGroup21 = 69,
		FeatureSelectFeedbackInstanceGroup22 = 70,
		FeatureSelectFeedbackInstanceGroup23 = 71,
		FeatureSelectFeedbackInstanceGroup24 = 72,
		FeatureSelectFeedbackInstanceGroup25 = 73,
		FeatureSelectFeedbackInstanceGroup26 = 74,
		FeatureSelectFeedbackInstanceGroup27 = 75,
		FeatureSelectFeedbackInstanceGroup28 = 76,
		FeatureSelectFeedbackInstanceGroup29 = 77,
		FeatureSelectFeedbackInstanceGroup30 = 78,
		FeatureSelectFeedbackInstanceGroup31 = 79,

		/// <summary>
		/// For members 0xC100 to 0xC133 the high byte is 0xC1 and the low byte selects the command,
		/// so value &gt;&gt; 8 gives 0xC1 and value &amp; 0xFF gives the opcode. For example,
		/// SearchAddressM 0xC106 splits into 0xC1 and 0x06.
		/// </summary>
		Terminate = 0xC100, // 1100 0001 0000 0000
		Initialise = 0xC101,
		Randomise = 0xC102,
		Compare = 0xC103,
		Withdraw = 0xC104,
		SearchAddressH = 0xC105,
		SearchAddressM = 0xC106,
		SearchAddressL = 0xC107,
		ProgramShortAddress = 0xC108,
		VerifyShortAddress = 0xC109,
		QueryShortAddress = 0xC10A,
		WriteMemoryLocation = 0xC120,
		WriteMemoryLocationNoReply = 0xC121,
		/// <summary>
		/// These load the DTR0, DTR1 and DTR2 registers that later commands such as
		/// ReadMemoryLocation read, so they must be sent before the command that uses them.
		/// </summary>
		Dtr0 = 0xC130,
		Dtr1 = 0xC131,
		Dtr2 = 0xC132,
		SendTestframe = 0xC133,
		/// <summary>
		/// These three values fit in one byte, so value &gt;&gt; 8 gives 0 for them and the 0xC1
		/// high-byte split above does not apply.
		/// </summary>
		DirectWriteMemory = 0xC5,
		Dtr1Dtr0 = 0xC7,
		Dtr2Dtr1 = 0xC9
	}
	/// <summary>
	/// Device type 6 opcodes occupy 224 to 228 and 237 to 255, and the gap from 229 to 236 has no
	/// members. The values 224 and 255 also name different commands in DaliDT8GearCommands.
	/// </summary>
	public enum DaliDT6GearCommands
	{
		DT6_REFERENCE_SYSTEM_POWER = 224,
		DT6_ENABLE_CURRENT_PROTECTOR = 225,
		DT6_DISABLE_CURRENT_PROTECTOR = 226,
		DT6_SELECT_DIMMING_CURVE = 227,
		DT6_STORE_DTR_AS_FAST_FADE_TIME_DTR0_ = 228,
		DT6_QUERY_GEAR_TYPE = 237,
		DT6_QUERY_DIMMING_CURVE = 238,
		DT6_QUERY_POSSIBLE_OPERATING_MODES = 239,
		DT6_QUERY_FEATURES = 240,
		DT6_QUERY_FAILURE_STATUS = 241,
		DT6_QUERY_SHORT_CIRCUIT = 242,
		DT6_QUERY_OPEN_CIRCUIT = 243,
		DT6_QUERY_LOAD_DECREASE = 244,
		DT6_QUERY_LOAD_INCREASE = 245,
		DT6_QUERY_CURRENT_PROTECTOR_ACTIVE = 246,
		DT6_QUERY_THERMAL_SHUTDOWN = 247,
		DT6_QUERY_THERMAL_OVERLOAD = 248,
		DT6_QUERY_REFERENCE_RUNNING = 249,
		DT6_QUERY_REFERENCE_MEASUREMENT_FAILED = 250,
		DT6_QUERY_CURRENT_PROTECTOR_ENABLED = 251,
		DT6_QUERY_OPERATING_MODE = 252,
		DT6_QUERY_FAST_FADE_TIME = 253,
		DT6_QUERY_MIN_FAST_FADE_TIME = 254,
		/// <summary>
		/// The value 255 matches DT8_QUERY_EXTENDED_VERSION_NUMBER, while DaliDT1GearCommands has
		/// no member at 255.
		/// </summary>
		DT6_QUERY_EXTENDED_VERSION_NUMBER = 255
	}
	/// <summary>
	/// Device type 8 opcodes use the range 224 to 255, leaving 239, 244, 253 and 254 without a
	/// member.
	/// </summary>
	public enum DaliDT8GearCommands
	{
		DT8_SET_TEMPORARY_x_COORDINATE = 224,
		DT8_SET_TEMPORARY_y_COORDINATE = 225,
		DT8_ACTIVATE = 226,
		DT8_x_COORDINATE_STEP_UP = 227,
		DT8_x_COORDINATE_STEP_DOWN = 228,
		DT8_y_COORDINATE_STEP_UP = 229,
		DT8_y_COORDINATE_STEP_DOWN = 230,
		/// <summary>
		/// In DALI this command takes its 16-bit value from DTR1 as the high byte and DTR0 as the
		/// low byte, so both registers must be loaded before it is sent.
		/// </summary>
		DT8_SET_TEMPORARY_COLOUR_TEMPERATURE_Tc_DTR0_DTR1 = 231,
		DT8_COLOUR_TEMPERATURE_Tc_STEP_COOLER = 232,
		DT8_COLOUR_TEMPERATURE_Tc_STEP_WARMER = 233,
		DT8_SET_TEMPORARY_PRIMARY_N_DIM_LEVEL_DTR0_DTR1_DTR2 = 234,
		DT8_SET_TEMPORARY_RGB_DIM_LEVEL_DTR0_DTR1_DTR2 = 235,
		DT8_SET_TEMPORARY_WAF_DIM_LEVEL_DTR0_DTR1_DTR2 = 236,
		DT8_SET_TEMPORARY_RGBWAF_CONTROL = 237,
		DT8_COPY_REPORT_TO_TEMPORARY = 238,
		DT8_STORE_TY_PRIMARY_N_DTR0_DTR1_DTR2 = 240,
		DT8_STORE_xy_COORDINATE_PRIMARY_N = 241,
		DT8_STORE_COLOUR_TEMPERATURE_Tc_LIMIT_DTR0_DTR1_DTR2 = 242,
		DT8_STORE_GEAR_FEATURES_STATUS = 243,
		DT8_ASSIGN_COLOUR_TO_LINKED_CHANNEL_DTR0 = 245,
		DT8_START_AUTO_CALIBRATION = 246,
		DT8_QUERY_GEAR_FEATURES_STATUS = 247,
		DT8_QUERY_COLOUR_STATUS = 248,
		DT8_QUERY_COLOUR_TYPE_FEATURES = 249,
		/// <summary>
		/// In DALI the quantity to report is chosen by first loading DTR0 with one of the
		/// DaliDTR0Constants selectors.
		/// </summary>
		DT8_QUERY_COLOUR_VALUE = 250,
		DT8_QUERY_RGBWAF_CONTROL = 251,
		DT8_QUERY_ASSIGNED_COLOUR = 252,
		DT8_QUERY_EXTENDED_VERSION_NUMBER = 255
	}
	/// <summary>
	/// These are selector values for DTR0. Each report selector is its temporary counterpart plus
	/// 32; TemporaryXCoordinate 192 becomes ReportXCoordinate 224, and TemporaryColourType 208
	/// becomes ReportColorType 240.
	/// </summary>
	public enum DaliDTR0Constants
	{
		DT8_ColourTemperatureTcCoolest = 128,
		DT8_ColourTemperaturePhysicalCoolest = 129,
		DT8_ColourTemperatureTcWarmest = 130,
		DT8_ColourTemperaturePhysicalWarmest = 131,
		DT8_TemporaryXCoordinate = 192,
		DT8_TemporaryYCoordinate = 193,
		DT8_TemporaryColourTemperatureTc = 194,
		DT8_TemporaryPrimaryNDimlevel0 = 195,
		DT8_TemporaryPrimaryNDimlevel1 = 196,
		DT8_TemporaryPrimaryNDimlevel2 = 197,
		DT8_TemporaryPrimaryNDimlevel3 = 198,
		DT8_TemporaryPrimaryNDimlevel4 = 199,
		DT8_TemporaryPrimaryNDimlevel5 = 200,
		DT8_TemporaryRedDimlevel = 201,
		DT8_TemporaryGreenDimlevel = 202,
		DT8_TemporaryBlueDimlevel = 203,
		DT8_TemporaryWhiteDimlevel = 204,
		DT8_TemporaryAmberDimlevel = 205,
		DT8_TemporaryFreecolourDimlevel = 206,
		DT8_TemporaryRGBWAFControl = 207,
		DT8_TemporaryColourType = 208,
		DT8_ReportXCoordinate = 224,
		DT8_ReportYCoordinate = 225,
		DT8_ColourReportColorTemperatureTc = 226,
		DT8_ReportPrimaryNDimlevel0 = 227,
		DT8_ReportPrimaryNDimlevel1 = 228,
		DT8_ReportPrimaryNDimlevel2 = 229,
		DT8_ReportPrimaryNDimlevel3 = 230,
		DT8_ReportPrimaryNDimlevel4 = 231,
		DT8_ReportPrimaryNDimlevel5 = 232,
		DT8_ReportRedDimlevel = 233,
		DT8_ReportGreenDimlevel = 234,
		DT8_ReportBlueDimlevel = 235,
		DT8_ReportWhiteDimlevel = 236,
		DT8_ReportAmberDimlevel = 237,
		DT8_ReportFreecolourDimlevel = 238,
		DT8_ReportRGBWAFControl = 239,
		DT8_ReportColorType = 240,
		DT8_COLOUR_TEMPERATURE_TC = 2
	}
}
