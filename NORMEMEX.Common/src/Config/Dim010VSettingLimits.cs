namespace NORMEMEX.Common.Config
{
    /// <summary>
    /// DIM+010V 控制设置限制
    /// </summary>
    public static class Dim010VSettingLimits
    {
        /// <summary>
        /// 最大调光时电压可设置范围最小值
        /// </summary>
        public const double MaxDimVolMin = 7.5;
        /// <summary>
        /// 最大调光时电压可设置范围最大值
        /// </summary>
        public const double MaxDimVolMax = 10;
        /// <summary>
        /// 最小电流输出电压可设置范围最小值
        /// </summary>
        public const double MinOutputMin = 0.1;
        /// <summary>
        /// 最小电流输出电压可设置范围最大值
        /// </summary>
        public const double MinOutputMax = 10;
        /// <summary>
        /// 最小调光时电压可设置范围最小值（当调到0时）
        /// </summary>
        public const double MinDimVolMinWhenDimToZero = 0.8;
        /// <summary>
        /// 最小调光时电压可设置范围最大值（当调到0时）
        /// </summary>
        public const double MinDimVolMaxWhenDimToZero = 1.7;
        /// <summary>
        /// 最小调光时电压可设置范围最小值（当不调到0时）
        /// </summary>
        public const double MinDimVolMinWhenNotDimToZero = 0.75;
        /// <summary>
        /// 最小调光时电压可设置范围最大值（当不调到0时）
        /// </summary>
        public const double MinDimVolMaxWhenNotDimToZero = 1.25;
        /// <summary>
        /// 开灯电压可设置范围最小值
        /// </summary>
        public const double LampOnVolMin = 0.8;
        /// <summary>
        /// 开灯电压可设置范围最大值
        /// </summary>
        public const double LampOnVolMax = 1.2;
        /// <summary>
        /// 关灯电压可设置范围最小值
        /// </summary>
        public const double LampOffVolMin = 0.5;
    }
}
