using Avalonia.Controls;
using Avalonia.Media.Imaging;
using System;

namespace NORMEMEX.Settings
{
    public class CustomizeInfo
    {
		/// <summary>
		/// AppLogo and AppIco are declared non-null but stay null until assigned.
		/// </summary>
		public Bitmap AppLogo { get; set; } = null!;

		public WindowIcon AppIco { get; set; } = null!;

		public string AppVersion { get; set; } = string.Empty;

		public string AppName   { get; set; } = String.Empty;
		public string PlatformVersion { get; set; } = string.Empty;

		public string PlatformName { get; set; } = String.Empty;

		public string AppDescription { get; set; } = string.Empty;

		public string AppCopyRight  { get; set; } = string.Empty;
		public string AppAboutTipPrefix { get; set; } = string.Empty;

		public string AppAboutTips { get; set; } = string.Empty;

		public bool EnableManufacturer { get; set; } = false;
		public bool EnableDALIInterface { get; set; } = false;
		public bool EnableCOMInterface { get; set; } = false;

		public bool EnableHelp { get; set; } = false;

		public bool EnableLog { get; set; } = false;
	}
}
