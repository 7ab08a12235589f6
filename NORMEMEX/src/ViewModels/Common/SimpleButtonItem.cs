/*
 * Pairs a button caption and index with a command that takes a string and stays null until
 * assigned.
 */
using System.Reactive;
using ReactiveUI;

namespace NORMEMEX.ViewModels.Common
{
	public class SimpleButtonItem
	{
		public string Text { get; set; } = string.Empty;

		public int Index { get; set; }

		public ReactiveCommand<string, Unit> Action { get; set; } = null!;
	}
}
