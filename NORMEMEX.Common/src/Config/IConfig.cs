namespace NORMEMEX.Common.Config
{
    /// <summary>
    /// Implementations persist their own settings; both methods report success as a bool.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// 加载配置
        /// </summary>
        bool Load();
        /// <summary>
        /// 保存配置
        /// </summary>
        bool Save();
    }
}
