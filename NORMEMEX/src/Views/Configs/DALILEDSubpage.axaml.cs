/*
 * Avalonia user control whose constructor only loads its markup layout.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class DALILEDSubpage : UserControl
{
	public DALILEDSubpage()
	{
		// Builds the controls declared in the paired axaml file.
		this.InitializeComponent();
	}
}
