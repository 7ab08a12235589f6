/*
 * Shows an update notice window. The constructor stores the version texts, release notes and
 * holiday name, and the Loaded handler renders them: it sets the title, turns the release notes
 * into styled text blocks, shows one holiday image and wires the two buttons. Release notes are
 * read line by line: lines without a leading digit and dot become bold headings, and numbered
 * lines become plain items. The download button opens the link through the operating system shell,
 * and both buttons then close the window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NORMEMEX.Views.Popup
{
    public partial class UpdatePopupWindow : Window
    {
        /// <summary>
        /// Fallback link, used as the initial DownloadUrl and again at click time if DownloadUrl
        /// has been set empty.
        /// </summary>
        private const string DefaultDownloadUrl = "https://www.vendor.example/service/#software";

        public string CurrentVersion { get; set; } = string.Empty;
        public string LatestVersion { get; set; } = string.Empty;
        public string UpdateContent { get; set; } = string.Empty;
        public string DownloadUrl { get; set; } = DefaultDownloadUrl;
        public string NoticeTitle { get; set; } = "New Version Available!";
        public string? HolidayName { get; set; }
        public string? HolidayGreeting { get; set; }

        public UpdatePopupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values are only stored here. Rendering waits for OnLoaded, which only this constructor
        /// subscribes. DownloadUrl is not a parameter, so it keeps the fallback unless assigned
        /// separately.
        /// </summary>
        public UpdatePopupWindow(string currentVersion, string latestVersion, string updateContent,
            string? holidayName = null, string? holidayGreeting = null, string? title = null)
        {
            InitializeComponent();

            CurrentVersion = currentVersion;
            LatestVersion = latestVersion;
            UpdateContent = updateContent;
            HolidayName = holidayName;
            HolidayGreeting = holidayGreeting;
            // A null title falls back to the same text as the property default.
            NoticeTitle = title ?? "New Version Available!";

            Loaded += OnLoaded;
        }

        private void OnLoaded(object? sender, RoutedEventArgs e)
        {
            TitleText.Text = NoticeTitle;

            // Each parsed item becomes a 10pt wrapping TextBlock, added to the panel in the order
            // of the source lines.
            var items = ParseUpdateContent(UpdateContent);
            foreach (var item in items)
            {
                var textBlock = new TextBlock
                {
                    Text = item.Text,
                    TextWrapping = Avalonia.Media.TextWrapping.Wrap,
                    FontSize = 10,
                    FontWeight = item.IsBold ? FontWeight.Bold : FontWeight.Normal,
                    Margin = item.Margin
                };
                UpdateContentPanel.Children.Add(textBlock);
            }

            // 显示对应节日图片
            if (!string.IsNullOrEmpty(HolidayName))
            {
                // Matching is exact and case-sensitive. An unrecognised name uses DefaultImage,
                // just like a null or empty one.
                switch (HolidayName)
                {
                    case "New Year":
                        NewYearImage.IsVisible = true;
                        break;
                    case "Valentine's Day":
                        ValentineImage.IsVisible = true;
                        break;
                    case "Halloween":
                        HalloweenImage.IsVisible = true;
                        break;
                    case "Christmas":
                        ChristmasImage.IsVisible = true;
                        break;
                    case "Easter":
                        EasterImage.IsVisible = true;
                        break;
                    case "Thanksgiving":
                        ThanksgivingImage.IsVisible = true;
                        break;
                    default:
                        DefaultImage.IsVisible = true;
                        break;
                }
            }
            else
            {
                DefaultImage.IsVisible = true;
            }

            DownloadButton.Click += OnDownloadClick;
            SkipButton.Click += OnSkipClick;
        }

        /// <summary>
        /// Empty or null content yields one generic line, so the panel is never left blank.
        /// Otherwise blank lines are skipped and every other line becomes one item.
        /// </summary>
        private List<UpdateContentItem> ParseUpdateContent(string content)
        {
            var items = new List<UpdateContentItem>();

            if (string.IsNullOrEmpty(content))
            {
                items.Add(new UpdateContentItem { Text = "Bug fixes and performance improvements." });
                return items;
            }

            // Only '\n' is split on. The Trim below also strips any trailing '\r', so CRLF text
            // parses the same way.
            var lines = content.Split('\n');
            bool isFirstItem = true;

            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                if (string.IsNullOrEmpty(trimmedLine))
                    continue;

                bool isBold = false;
                Avalonia.Thickness margin = new Avalonia.Thickness(0, 0, 0, 0);

                // Only "1." to "9." count as numbered. For "Fixes\n1. A\n2. B", "Fixes" is bold
                // with a margin of 10 above and 5 below. "1. A" and "2. B" each get 3 above,
                // because the heading already cleared isFirstItem.
                if (!trimmedLine.StartsWith("1.") && !trimmedLine.StartsWith("2.") &&
                    !trimmedLine.StartsWith("3.") && !trimmedLine.StartsWith("4.") &&
                    !trimmedLine.StartsWith("5.") && !trimmedLine.StartsWith("6.") &&
                    !trimmedLine.StartsWith("7.") && !trimmedLine.StartsWith("8.") &&
                    !trimmedLine.StartsWith("9."))
                {
                    isBold = true;
                    margin = new Avalonia.Thickness(0, 10, 0, 5);
                }
                else if (!isFirstItem)
                {
                    margin = new Avalonia.Thickness(0, 3, 0, 0);
                }

                items.Add(new UpdateContentItem
                {
                    Text = trimmedLine,
                    IsBold = isBold,
                    Margin = margin
                });

                // Cleared after any kept line, heading or not, so only a numbered line at the very
                // top keeps a zero margin.
                isFirstItem = false;
            }

            return items;
        }

        private void OnDownloadClick(object? sender, RoutedEventArgs e)
        {
            try
            {
                var url = string.IsNullOrEmpty(DownloadUrl) ? DefaultDownloadUrl : DownloadUrl;
                // With UseShellExecute the URL opens in the system's default handler instead of
                // being run as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch
            {
            }
            // Runs whether or not the launch threw, so the window closes either way.
            Close();
        }

        private void OnSkipClick(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Display data for one release-note line, produced by ParseUpdateContent and used by
        /// OnLoaded to style its TextBlock.
        /// </summary>
        private class UpdateContentItem
        {
            public string Text { get; set; } = "";
            public bool IsBold { get; set; }
            public Avalonia.Thickness Margin { get; set; }
        }
    }
}
