/*
 * Names the numeric DALI codes used by the rest of the program. They cover forward commands for
 * control gear, group and broadcast address values, and the special commands of IEC 62386-103 that
 * can go to all control devices. The enums hold numbers only and have no behaviour. A caller casts
 * a member to a byte and pairs it with an address byte, which is the XX in the trailing hex
 * comments. Scenes and groups are numbered in blocks of sixteen, so the nth member of a block is
 * the block's base plus n.
 */
using System.Runtime.InteropServices.JavaScript;

namespace NORMEMEX.Common.Devices.DALI
{
    /// <summary>
    /// The values are int by default, but all of them fit in one byte (0 to 197). Gaps such as
    /// 13-15, 38-41, 49-63, 130-143, 169 and 171-175 have no name. Casting an arbitrary byte can
    /// therefore give an unnamed value, and Enum.IsDefined reports false for it.
    /// default(DaliGearCommands) is OFF because OFF is 0.
    /// </summary>
    public enum DaliGearCommands
    {
        OFF = 0,
        UP = 1, //1
        DOWN = 2, //2
        STEP_UP = 3, //3
        STEP_DOWN = 4, //4
        RECALL_MAX_LEVEL = 5, //5
        RECALL_MIN_LEVEL = 6, //6
        STEP_DOWN_AND_OFF = 7, //7
        ON_AND_STEP_UP = 8, //8
        ENABLE_DIRECT_ARC_POWER_CONTROL_SEQUENCE = 9, //9
        GO_TO_LAST_ACTIVE_LEVEL = 10,
        CONTINUES_UP = 11,
        CONTINUES_DOWN = 12,
        /// <summary>
        /// GO_TO_SCENE_n is 16 + n, so scene 10 is 26, and the block ends at 31 for scene 15.
        /// </summary>
        GO_TO_SCENE_0 = 16,
        GO_TO_SCENE_1 = 17,
        GO_TO_SCENE_2 = 18,
        GO_TO_SCENE_3 = 19,
        GO_TO_SCENE_4 = 20,
        GO_TO_SCENE_5 = 21,
        GO_TO_SCENE_6 = 22,
        GO_TO_SCENE_7 = 23,
        GO_TO_SCENE_8 = 24,
        GO_TO_SCENE_9 = 25,
        GO_TO_SCENE_10 = 26,
        GO_TO_SCENE_11 = 27,
        GO_TO_SCENE_12 = 28,
        GO_TO_SCENE_13 = 29,
        GO_TO_SCENE_14 = 30,
        GO_TO_SCENE_15 = 31,
        RESET = 32,
        STORE_ACTUAL_LEVEL_IN_DTR0 = 33,
        SAVE_PERSISTENT_VARIABLES = 34,
        SET_OPERATING_MODE_DTR0 = 35,
        RESET_MEMORY_BANK_DTR0 = 36,
        IDENTIFY_DEVICE = 37,
        SET_MAX_LEVEL_DTR0 = 42,
        SET_MIN_LEVEL_DTR0 = 43,
        SET_SYSTEM_FAILURE_LEVEL_DTR0 = 44,
        SET_POWER_ON_LEVEL_DTR0 = 45,
        SET_FADE_TIME_DTR0 = 46,
        SET_FADE_RATE_DTR0 = 47,
        SET_EXTENDED_FADE_TIME_DTR0 = 48,
        /// <summary>
        /// SET_SCENEn_DTR0 is 64 + n, so scene 15 is 79. These numbers are the same as
        /// SequenceAddressType GROUP_0 to GROUP_15, so a raw integer alone can't tell which enum it
        /// came from.
        /// </summary>
        SET_SCENE0_DTR0 = 64,
        SET_SCENE1_DTR0 = 65,
        SET_SCENE2_DTR0 = 66,
        SET_SCENE3_DTR0 = 67,
        SET_SCENE4_DTR0 = 68,
        SET_SCENE5_DTR0 = 69,
        SET_SCENE6_DTR0 = 70,
        SET_SCENE7_DTR0 = 71,
        SET_SCENE8_DTR0 = 72,
        SET_SCENE9_DTR0 = 73,
        SET_SCENE10_DTR0 = 74,
        SET_SCENE11_DTR0 = 75,
        SET_SCENE12_DTR0 = 76,
        SET_SCENE13_DTR0 = 77,
        SET_SCENE14_DTR0 = 78,
        SET_SCENE15_DTR0 = 79,
        /// <summary>
        /// REMOVE_FROM_SCENEn is 80 + n, so scene 3 is 83.
        /// </summary>
        REMOVE_FROM_SCENE0 = 80,
        REMOVE_FROM_SCENE1 = 81,
        REMOVE_FROM_SCENE2 = 82,
        REMOVE_FROM_SCENE3 = 83,
        REMOVE_FROM_SCENE4 = 84,
        REMOVE_FROM_SCENE5 = 85,
        REMOVE_FROM_SCENE6 = 86,
        REMOVE_FROM_SCENE7 = 87,
        REMOVE_FROM_SCENE8 = 88,
        REMOVE_FROM_SCENE9 = 89,
        REMOVE_FROM_SCENE10 = 90,
        REMOVE_FROM_SCENE11 = 91,
        REMOVE_FROM_SCENE12 = 92,
        REMOVE_FROM_SCENE13 = 93,
        REMOVE_FROM_SCENE14 = 94,
        REMOVE_FROM_SCENE15 = 95,
        /// <summary>
        /// ADD_TO_GROUP_n is 96 + n and REMOVE_FROM_GROUP_n below is 112 + n. For example, group 12
        /// gives 108 to add and 124 to remove.
        /// </summary>
        ADD_TO_GROUP_0 = 96,
        ADD_TO_GROUP_1 = 97,
        ADD_TO_GROUP_2 = 98,
        ADD_TO_GROUP_3 = 99,
        ADD_TO_GROUP_4 = 100,
        ADD_TO_GROUP_5 = 101,
        ADD_TO_GROUP_6 = 102,
        ADD_TO_GROUP_7 = 103,
        ADD_TO_GROUP_8 = 104,
        ADD_TO_GROUP_9 = 105,
        ADD_TO_GROUP_10 = 106,
        ADD_TO_GROUP_11 = 107,
        ADD_TO_GROUP_12 = 108,
        ADD_TO_GROUP_13 = 109,
        ADD_TO_GROUP_14 = 110,
        ADD_TO_GROUP_15 = 111,
        REMOVE_FROM_GROUP_0 = 112,
        REMOVE_FROM_GROUP_1 = 113,
        REMOVE_FROM_GROUP_2 = 114,
        REMOVE_FROM_GROUP_3 = 115,
        REMOVE_FROM_GROUP_4 = 116,
        REMOVE_FROM_GROUP_5 = 117,
        REMOVE_FROM_GROUP_6 = 118,
        REMOVE_FROM_GROUP_7 = 119,
        REMOVE_FROM_GROUP_8 = 120,
        REMOVE_FROM_GROUP_9 = 121,
        REMOVE_FROM_GROUP_10 = 122,
        REMOVE_FROM_GROUP_11 = 123,
        REMOVE_FROM_GROUP_12 = 124,
        REMOVE_FROM_GROUP_13 = 125,
        REMOVE_FROM_GROUP_14 = 126,
        REMOVE_FROM_GROUP_15 = 127,
        SET_SHORT_ADDRESS_DTR0 = 128,
        ENABLE_WRITE_MEMORY = 129,

        /// <summary>
        /// Each trailing hex code equals the member's value written after the address byte XX: 144
        /// is 0x90, hence XX90. The existing comments mark some queries as short address only.
        /// </summary>
        QUERY_STATUS = 144, /**控制灯具的状态查询, 总线地址（short/group/broadcast/unaddress)XX90*/
        QUERY_CONTROL_GEAR_PRESENT = 145, /**检测是否有总线控制器, 总线地址（short/group/broadcast/unaddress)XX91*/
        QUERY_LAMP_FAILURE = 146, /**是否Error, 总线地址（short/group/broadcast/unaddress)XX92*/
        QUERY_LAMP_POWER_ON = 147, /**检测灯是否开启, 总线地址（short/group/broadcast/unaddress)XX93*/
        QUERY_LIMIT_ERROR = 148, /**检测控制器是否在调光限界, 总线地址（short/group/broadcast/unaddress)XX94*/
        QUERY_RESET_STATE = 149, /**查询控制器是否处于重置状态, 短地址*/
        QUERY_MISSING_SHORT_ADDRESS = 150, /**查询控制器是否有短地址, 短地址（short/group/broadcast/unaddress)XX96*/
        QUERY_VERSION_NUMBER = 151, /**查询协议版本, 总线地址（short/group/broadcast/unaddress)XX97*/
        QUERY_CONTENT_DTR0 = 152, /**读取DTR0的内容, 短地址*/
        QUERY_DEVICE_TYPE = 153, /**查询设备类型, 总线地址（short/group/broadcast/unaddress)XX99*/
        QUERY_PHYSICAL_MINIMUM = 154, /**查询光源物理最小调光等级, 总线地址（short/group/broadcast/unaddress)XX9A*/
        QUERY_POWER_FAILURE = 155, /**没有外部电源为0，反之为1, 总线地址（short/group/broadcast/unaddress)XX9B*/
        QUERY_CONTENT_DTR1 = 156, /**读取DRT1的内容, 短地址*/
        QUERY_CONTENT_DTR2 = 157, /**读取DRT2的内容, 短地址*/
        QUERY_OPERATING_MODE = 158, /**查询控制器的工作方式, 总线地址（short/group/broadcast/unaddress)XX9E*/
        QUERY_LIGHT_SOURCE_TYPE = 159, /**查询光源类型, 总线地址（short/group/broadcast/unaddress)XX9F*/
        QUERY_ACTUAL_LEVEL = 160, /**查询控制器输出值，在调光曲线上所表达的0～254的值, 总线地址（short/group/broadcast/unaddress)XXA0*/
        QUERY_MAX_LEVEL = 161, /**查询最大等级, 总线地址（short/group/broadcast/unaddress)XXA1*/
        QUERY_MIN_LEVEL = 162, /**查询最小等级, 总线地址（short/group/broadcast/unaddress)XXA2*/
        QUERY_POWER_ON_LEVEL = 163, /**查询控制器上电后的输出值，在调光曲线上所表达的0～254的值, 总线地址（short/group/broadcast/unaddress)XXA3*/
        QUERY_SYSTEM_FAILURE_LEVEL = 164, /**查询控制器受到系统干扰出现故障后的输出值，在调光曲线上所表达的0～254的值, 总线地址（short/group/broadcast/unaddress)XXA4*/
        QUERY_FADE_TIME_AND_FADE_RATE = 165, /**调光速度和调光曲线时间, 总线地址（short/group/broadcast/unaddress)XXA5*/
        QUERY_MANUFACTURE_SPECIFIC_MODE = 166, /**查询是否是特殊模式, 总线地址（short/group/broadcast/unaddress)XXA6*/
        QUERY_NEXT_DEVICE_TYPE = 167, /**查询设备类型，带特殊设备类型的引用, 总线地址（short/group/broadcast/unaddress)XXA7*/
        QUERY_EXTENDED_FADE_TIME = 168, /**查询扩展的DALI参数, 总线地址（short/group/broadcast/unaddress)XXA8*/
        QUERY_CONTROL_GEAR_FAILURE = 170, /**查询控制器是否出现故障, 总线地址（short/group/broadcast/unaddress)XXAA*/
        /// <summary>
        /// QUERY_SCENE_n_LEVEL is 176 + n. Since 176 is 0xB0, scene 15 lands on 0xBF, as noted
        /// below.
        /// </summary>
        QUERY_SCENE_0_LEVEL = 176,
        QUERY_SCENE_1_LEVEL = 177,
        QUERY_SCENE_2_LEVEL = 178,
        QUERY_SCENE_3_LEVEL = 179,
        QUERY_SCENE_4_LEVEL = 180,
        QUERY_SCENE_5_LEVEL = 181,
        QUERY_SCENE_6_LEVEL = 182,
        QUERY_SCENE_7_LEVEL = 183,
        QUERY_SCENE_8_LEVEL = 184,
        QUERY_SCENE_9_LEVEL = 185,
        QUERY_SCENE_10_LEVEL = 186,
        QUERY_SCENE_11_LEVEL = 187,
        QUERY_SCENE_12_LEVEL = 188,
        QUERY_SCENE_13_LEVEL = 189,
        QUERY_SCENE_14_LEVEL = 190,
        QUERY_SCENE_15_LEVEL = 191, //XXBF
        QUERY_GROUPS_0_TO_7 = 192, //XXC0
        QUERY_GROUPS_8_TO_15 = 193, //XXC1
        QUERY_RANDOM_ADDRESS_H = 194, //XXC2
        QUERY_RANDOM_ADDRESS_M = 195, //XXC3
        QUERY_RANDOM_ADDRESS_L = 196, //XXC4
        /// <summary>
        /// At 197 (0xC5), this is the highest gear command value.
        /// </summary>
        READ_MEMORY_LOCATION_DTR1_DTR0 = 197, //XXC5
    }

    /// <summary>
    /// GROUP_n is 64 + n, so GROUP_9 is 73. BROADCAST is 255, the top byte value, which lies
    /// outside 64-79. Declaration order differs from numeric order, but that doesn't change any
    /// value, and this enum has no short-address members.
    /// </summary>
    public enum SequenceAddressType
    {
        BROADCAST = 255,
        GROUP_0 = 64,
        GROUP_1 = 65,
        GROUP_2 = 66,
        GROUP_3 = 67,
        GROUP_4 = 68,
        GROUP_5 = 69,
        GROUP_6 = 70,
        GROUP_7 = 71,
        GROUP_8 = 72,
        GROUP_9 = 73,
        GROUP_10 = 74,
        GROUP_11 = 75,
        GROUP_12 = 76,
        GROUP_13 = 77,
        GROUP_14 = 78,
        GROUP_15 = 79,
    }


    /**
     * __the following commands and the SPECIAL command
    initialise, randomise, compare, withdraw, terminate, ping, dtr, enable_device_type_x,
    dtr1, dtr2, write_mem, write_mem_no_reply__ are defined in IEC 62386-103 Ed. 2. In order to be able to
    configure control devices by any means, these commands can also be sent to all control devices instead of just
    selected devices.
     */
    public enum DaliSpecialCommands
    {
        /// <summary>
        /// Every special command value is odd, running from 0xA1 (161) to 0xC9 (201), mostly two
        /// apart. 0xAF, 0xBD and 0xBF have no member. The values overlap DaliGearCommands (0xA1 is
        /// also QUERY_MAX_LEVEL = 161), so only the enum type, not the number, tells them apart.
        /// </summary>
        SPECIAL_TERMINATE = 0xa1, /** XXA1 */
        SPECIAL_DTR0_WITH_VALUE = 0xa3, /** XXA3 */
        SPECIAL_INITIALISE = 0xa5, /** XXA5 */
        SPECIAL_RANDOMISE = 0xa7, /** XXA7*/
        SPECIAL_COMPARE = 0xa9, /** XXA9 */
        SPECIAL_WITHDRAW = 0xab, /** XXAB*/
        SPECIAL_PING = 0xad, /** XXAD */
        SPECIAL_SEARCH_ADDR_H_WITH_VALUE = 0xb1, /** XXB1 */
        SPECIAL_SEARCH_ADDR_M_WITH_VALUE = 0xb3, /** XXB3 */
        SPECIAL_SEARCH_ADDR_L_WITH_VALUE = 0xb5, /** XXB5 */
        SPECIAL_PROGRAM_SHORT_ADDRESS_WITH_VALUE = 0xb7, /** XXB7 */
        SPECIAL_VERIFY_SHORT_ADDRESS_WITH_VALUE = 0xb9, /** XXB9 */
        SPECIAL_QUERY_SHORT_ADDRESS = 0xbb, /** XXBB */
        SPECIAL_ENABLE_DEVICE_TYPE_WITH_VALUE = 0xc1, /** XXC1 */
        SPECIAL_DTR1_WITH_VALUE = 0xc3, /** XXC3 */
        SPECIAL_DTR2_WITH_VALUE = 0xc5, /** XXC5 */
        SPECIAL_WRITE_MEMORY_LOCATION_WITH_DTR0_AND_DTR1_AND_VALUE = 0xc7, /** XXC7 */
        SPECIAL_WRITE_MEMORY_LOCATION_NO_REPLY_WITH_DTR0_AND_DTR1_AND_VALUE = 0xc9, /** XXC9 */
    }
}
