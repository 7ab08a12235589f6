/*
 * Avalonia data template that chooses between two templates for an NFCFunctionModel by its
 * IsWritingSucceded flag and builds the chosen one. Match claims only that model type, and Build
 * returns null when the data is another type or the chosen template is unset.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using NORMEMEX.ViewModels.Controls.Configs;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// 根据是否成功写入配置选择视图模板
    /// </summary>
    public class WritingNFCFunctionTemplateSelector : IDataTemplate
    {
        public DataTemplate? WritingSuccessedTemplate { get; set; }
        public DataTemplate? WritingFailedTemplate { get; set; }

        public bool Match(object? data) => data is NFCFunctionModel;

        public Control? Build(object? data)
        {
            if (data is not NFCFunctionModel model)
                return null;

            var selectedTemplate = model.IsWritingSucceded
                ? WritingSuccessedTemplate
                : WritingFailedTemplate;

            return selectedTemplate?.Build(data);
        }
    }

}
