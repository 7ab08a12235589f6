/*
 * Builds the application's branding and feature settings from a JSON resource plus its logo and
 * icon, and lists the version of each native library it uses. As a System.Text.Json serializer
 * context, the class also supplies the generated CustomizeInfo metadata that GetCustomizeInfo
 * reads through its Default instance.
 */
using System;
using System.Collections.Generic;

using Avalonia.Controls;
using Avalonia.Media.Imaging;

using NORMEMEX.Helpers;

namespace NORMEMEX.Settings
{
    /// <summary>
    /// 供文件序列化/反序列化的类
    /// </summary>
    [System.Text.Json.Serialization.JsonSerializable(typeof(CustomizeInfo))]
    public partial class ApplicationInfo : System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// 获取应用程序定制信息
        /// </summary>
        /// <returns>应用程序定制信息对象</returns>
        public static CustomizeInfo GetCustomizeInfo()
        {
            CustomizeInfo info = new();

            // All three resource paths use this folder name, so the JSON, logo and icon must sit
            // together under Assets/metas/IXRENO.
            string CustomMeta = "IXRENO";
            var content = new Uri($"avares://NORMEMEX/Assets/metas/{CustomMeta}/AppInfo.json");
            var logo = new Uri($"avares://NORMEMEX/Assets/metas/{CustomMeta}/Logo.png");
            var ico = new Uri($"avares://NORMEMEX/Assets/metas/{CustomMeta}/Favicon.ico");

            var txt = AssetsHelper.LoadFileFromResource(content);
            // If the JSON is the literal null, the result falls back to an empty CustomizeInfo, so
            // the property assignments below never dereference null.
            info = System.Text.Json.JsonSerializer.Deserialize(txt, ApplicationInfo.Default.CustomizeInfo) ?? new();
            info.AppAboutTips = $"{info.AppAboutTipPrefix} {info.AppName} \n{info.AppVersion} \n\n{info.AppCopyRight}";
            info.AppLogo = AssetsHelper.LoadImageFromResource(logo);
            // The icon file is first decoded as a bitmap and only then wrapped as a window icon.
            info.AppIco = new WindowIcon(AssetsHelper.LoadImageFromResource(ico));

            // CustomMeta is fixed to this value, so this branch always runs and these five flags
            // replace whatever the JSON set for them.
            if (CustomMeta == "IXRENO")
            {
                info.EnableCOMInterface = false;
                info.EnableDALIInterface = true;
                info.EnableHelp = true;
                info.EnableLog = true;
                info.EnableManufacturer = true;
            }

            return info;
        }

        /// <summary>
        /// 获取应用程序依赖库信息
        /// </summary>
        /// <returns>应用程序依赖库信息</returns>
        public static List<EnvItem> GetEnvirements()
        {
            // Each Version is read from its native library when this method runs.
            List<EnvItem> envs = new();

            envs.Add(new EnvItem()
            {
                Name = "libmapping",
                Description = "NFC Layout Memory Mapping.",
                Version = NORMEMEX.Common.Mapping.NativeMapping.GetVersion(),
            });

            envs.Add(new EnvItem()
            {
                Name = "libreader",
                Description = "NFC Reader runtime.",
                Version = NORMEMEX.Common.Reader.NativeReader.GetVersion(),
            });

            envs.Add(new EnvItem()
            {
                Name = "libimaster",
                Description = "IXRENO iMaster library.",
                Version = NORMEMEX.Common.Devices.DALI.MasterHost.NativeIMaster.GetVersion(),
            });

            // The list always holds three entries, in the order mapping, reader, iMaster.
            return envs;
        }
    }
}
