/*
 * Contract for a function control that imports a Parameters config, exports as string, summarizes
 * and updates from a Product.
 */
namespace NORMEMEX.ViewModels.Interfaces;

public interface IFuncControl
{
    bool ImportConfig(NORMEMEX.Common.Config.Parameters config);

    string ExportConfig();

    /// <summary>
    /// 更新总结信息
    /// </summary>
    void Summary();

    void Update(NORMEMEX.Common.Products.Product product);
}
