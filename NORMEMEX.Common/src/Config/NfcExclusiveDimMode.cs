namespace NORMEMEX.Common.Config
{
    /// <summary>
    /// NFC给控制盒的联合调光控制方式，用于与NFC配合使用
    /// </summary>
    public enum NfcExclusiveDimMode
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// DALI口2电源调光
        /// </summary>
        DaliSetting = 1,
        /// <summary>
        /// 230VAC火线端250ms插入9次接地线脉冲调光
        /// </summary>
        DimSetting = 2,
        /// <summary>
        /// 0-10V调光
        /// </summary>
        ZeroToTenV = 3,
    }
}
