namespace NORMEMEX.Common.Constants
{
    /// <summary>
    /// 二进制位值，"0" or "1" 
    /// </summary>
    public enum BitValue
    {
        /// <summary>
        /// 二进制数字 0
        /// </summary>
        BIT_0 = 0,
        /// <summary>
        /// 二进制数字 1
        /// </summary>
        BIT_1 = 1,
    }
}
