using System;
using System.Collections.Generic;

namespace NORMEMEX.Common.Config.Report
{
    /// <summary>
    /// 报告数据
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// 报告ID
        /// </summary>
        public Guid ReportId { get; set; }
        /// <summary>
        /// 报告日期
        /// </summary>
        public DateTime ReportDate { get; set; }
        /// <summary>
        /// 报告名称
        /// </summary>
        public string ReportName { get; set; } = string.Empty;
        /// <summary>
        /// 报告描述
        /// </summary>
        public string ReportDescription { get; set; } = string.Empty;
        /// <summary>
        /// 报告类型
        /// </summary>
        public string ReportType { get; set; } = string.Empty;
        /// <summary>
        /// 报告项列表
        /// </summary>
        public List<ReportItem> ReportItems { get; set; } = new List<ReportItem>();
    }
    /// <summary>
    /// 报告项
    /// </summary>
    public class ReportItem
    {
        /// <summary>
        /// 数据名称
        /// </summary>
        public string DataName { get; set; } = string.Empty;
        /// <summary>
        /// 此数据是否读取成功
        /// </summary>
        public bool Enabled { get; set; } = false;
        /// <summary>
        /// 键值对列表
        /// </summary>
        public List<ReportKeyValue> KeyValues { get; set; } = new List<ReportKeyValue>();
    }
    /// <summary>
    /// 报告键值对
    /// </summary>
    public class ReportKeyValue
    {
        /// <summary>
        /// 键
        /// </summary>
        public string Key { get; set; } = string.Empty;
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; } = string.Empty;
    }
}
