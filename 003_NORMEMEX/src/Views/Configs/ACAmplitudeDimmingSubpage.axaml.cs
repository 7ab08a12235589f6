using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace NORMEMEX.Views.Configs
{
    public class ACAmplitudeDimmingSubpage : UserControl
    {
        public ACAmplitudeDimmingSubpage()
        {
            InitializeComponent();
        }

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
			{
				global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
			}return;
        }
    }
}
