/*
 * Defines file-extension strings, each with its leading dot; the first three are upper case and
 * the last two lower case, so a case-sensitive comparison treats them differently.
 */
using System;

namespace NORMEMEX.Common.Constants
{
    /// <summary>
    /// 文件后缀名枚举
    /// </summary>
    public class FileExtensions
    {
        public static readonly String JSON_FILE_EXT = ".JSON";
        public static readonly String BIN_FILE_EXT = ".BIN";
        public static readonly String EMC_FILE_EXT = ".EMC";
        public static readonly String ENCRYPETED_DALI_CONFIG_FILE_EXT = ".edc";
        public static readonly String ENCRYPETED_NFC_CONFIG_FILE_EXT = ".enc";
    }
}
