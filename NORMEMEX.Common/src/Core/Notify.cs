namespace NORMEMEX.Common.Core
{
    /// <summary>
    /// 通知委托
    /// </summary>
    /// <param name="data"></param>
    /// <typeparam name="T"></typeparam>
    public delegate void Notify<T>(T data); 
}
