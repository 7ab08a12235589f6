/*
 * Avalonia user control whose content is defined in its paired XAML markup, with no added logic.
 */
using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace NORMEMEX.Views.Configs
{
    public partial class ACAmplitudeDimmingSubpage : UserControl
    {
        public ACAmplitudeDimmingSubpage()
        {
            // Builds the XAML-defined child controls; they don't exist until this runs.
            InitializeComponent();
        }
    }
}
