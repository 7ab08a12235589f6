/*
 * Fetches firmware data and announcements from the server at AppConfig.ServerUrl, sharing one
 * static HttpClient for every request. The version methods return the response body as text. The
 * download methods read the body as ASCII, pass it to HexHelper.ParseHexContent and return the
 * flat firmware bytes. Failures are rewrapped by kind, so callers can tell network, parse and
 * other errors apart, while GetAnnouncementAsync turns every failure into null.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace NORMEMEX.Helpers
{
    public class HttpHelper
    {
        private static HttpHelper _instance;

        /// <summary>
        /// Created on first access; the download methods are instance members reached through it,
        /// while the others are static.
        /// </summary>
        public static HttpHelper Instance => _instance ?? (_instance = new HttpHelper());

        #region 公共/消防固件的方法

        // 静态HttpClient（避免重复创建）
        private static readonly HttpClient _httpClient = new HttpClient();
        // API1的URL
        private static readonly string _apiBaseUrl = $"{NORMEMEX.Configs.AppConfig.ServerUrl}/api/firmware";

        /// <summary>
        /// 获取服务器最新固件版本
        /// </summary>
        public static async Task<string> GetFirmwareVersionAsync()
        {
            var response = await _httpClient.GetAsync($"{_apiBaseUrl}/version");
            response.EnsureSuccessStatusCode(); // 抛出HTTP错误
            // The body is returned exactly as sent, with no trimming or parsing.
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// 下载并解析服务器固件文件
        /// </summary>
        /// <returns>解析后的固件数据（valid）</returns>
        public async Task<byte[]> DownloadAndParseHexAsync()
        {
            // 先重置地址
            HexHelper.ResetAddressConfig();

            try
            {
                var response = await _httpClient.GetAsync($"{_apiBaseUrl}/file");
                response.EnsureSuccessStatusCode();

                // 读取原始文本文件
                var hexTextBytes = await response.Content.ReadAsByteArrayAsync();
                // ASCII decoding turns any non-ASCII byte into '?', which fails parsing if it
                // lands inside a record line.
                var hexContent = Encoding.ASCII.GetString(hexTextBytes);

                // 校验非空
                if (string.IsNullOrWhiteSpace(hexContent))
                {
                    // A whitespace-only body raises this FormatException, which the handler below
                    // rewraps with the parse-failure prefix.
                    throw new FormatException("下载的Hex文件为空");
                }

                // 解析得到固件数据
                var validData = HexHelper.ParseHexContent(hexContent);
                return validData;
            }
            catch (HttpRequestException ex)
            {
                // Network and status errors stay HttpRequestException and parse errors stay
                // FormatException; anything else, such as the TaskCanceledException of a timeout,
                // becomes InvalidOperationException.
                throw new HttpRequestException($"下载失败：{ex.Message}", ex);
            }
            catch (FormatException ex)
            {
                throw new FormatException($"解析失败：{ex.Message}", ex);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"处理失败：{ex.Message}", ex);
            }
        }

        #endregion

        #region 测试固件下载方法

        /// <summary>
        /// 获取服务器最新测试固件版本
        /// </summary>
        public static async Task<string> GetFirmwareTestVersionAsync()
        {
            // Same flow as the release version and download methods, against the testVersion and
            // testFile endpoints.
            var response = await _httpClient.GetAsync($"{_apiBaseUrl}/testVersion");
            response.EnsureSuccessStatusCode(); // 抛出HTTP错误
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// 下载并解析服务器测试固件文件
        /// </summary>
        /// <returns>解析后的固件数据（valid）</returns>
        public async Task<byte[]> DownloadAndParseTestHexAsync()
        {
            // 先重置地址
            HexHelper.ResetAddressConfig();

            try
            {
                var response = await _httpClient.GetAsync($"{_apiBaseUrl}/testFile");
                response.EnsureSuccessStatusCode();

                // 读取原始文本文件
                var hexTextBytes = await response.Content.ReadAsByteArrayAsync();
                var hexContent = Encoding.ASCII.GetString(hexTextBytes);

                // 校验非空
                if (string.IsNullOrWhiteSpace(hexContent))
                {
                    throw new FormatException("下载的Hex文件为空");
                }

                // 解析得到固件数据
                var validData = HexHelper.ParseHexContent(hexContent);
                return validData;
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException($"下载失败：{ex.Message}", ex);
            }
            catch (FormatException ex)
            {
                throw new FormatException($"解析失败：{ex.Message}", ex);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"处理失败：{ex.Message}", ex);
            }
        }

        #endregion

        #region 公共的方法

        // API2的URL
        private static readonly string _announcementBaseUrl = $"{NORMEMEX.Configs.AppConfig.ServerUrl}/api/announcement";

        /// <summary>
        /// 获取服务器最近的通知
        /// </summary>
        /// <param name="currentVersion">当前维保登录软件的版本号</param>
        public static async Task<AnnouncementInfo?> GetAnnouncementAsync(string currentVersion)
        {
            try
            {
                // currentVersion is placed into the query string as given.
                var response = await _httpClient.GetAsync($"{_announcementBaseUrl}/info?currentVersion={currentVersion}");
                if (!response.IsSuccessStatusCode)
                {
                    // A non-success status yields null instead of an exception.
                    return null;
                }
                var json = await response.Content.ReadAsStringAsync();
                // JSON names must match the JsonPropertyName values on AnnouncementInfo; a missing
                // field keeps its initial value, and a body of "null" also yields null.
                return System.Text.Json.JsonSerializer.Deserialize<AnnouncementInfo>(json);
            }
            catch
            {
                // 响应失败也不影响登录，返回null
                return null;
            }
        }

        #endregion
    }

    // 必须和返回的json格式一样
    public class AnnouncementInfo
    {
        /// <summary>
        /// Absent fields keep these initial values, so strings are empty rather than null and Title
        /// falls back to its English text.
        /// </summary>
        [JsonPropertyName("hasUpdate")]
        public bool HasUpdate { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; } = "New Version Available!";

        [JsonPropertyName("latestVersion")]
        public string LatestVersion { get; set; } = string.Empty;

        [JsonPropertyName("updateContent")]
        public string UpdateContent { get; set; } = string.Empty;

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; } = string.Empty;

        [JsonPropertyName("publishedDate")]
        public string PublishedDate { get; set; } = string.Empty;

        [JsonPropertyName("isMandatory")]
        public bool IsMandatory { get; set; }
    }
}
