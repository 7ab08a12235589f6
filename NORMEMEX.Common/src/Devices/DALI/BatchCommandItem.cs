namespace NORMEMEX.Common.Devices.DALI
{
	/// <summary>
	/// Represents a batch command item in DALI system.
	/// </summary>
	public class BatchCommandItem : ICloneable
	{
		/// <summary>
		/// Gets or sets the index of the batch command item.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Gets or sets the section index.
		/// </summary>
		public int SectionIndex { get; set; } = (-1);

		/// <summary>
		/// Gets or sets the name of the section.
		/// </summary>
		public string SectionName { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets a value indicating whether an answer is provided.
		/// </summary>
		public bool WithAnswer { get; set; } = false;

		/// <summary>
		/// Gets or sets the answer.
		/// </summary>
		public int Answer { get; set; }

		/// <summary>
		/// Gets or sets the target value.
		/// </summary>
		public int Target { get; set; } = (-1);

		/// <summary>
		/// Gets or sets the type of target address.
		/// </summary>
		public DaliAddressType TargetType { get; set; } = DaliAddressType.NONE;

		/// <summary>
		/// Gets or sets the timestamp of the command.
		/// </summary>
		public DateTime Timestamp { get; set; } = DateTime.Now;

		/// <summary>
		/// Gets or sets the repeat options for the command.
		/// </summary>
		public DaliCommand.CommandRepeatOptions RepeatOptions { get; set; } = DaliCommand.CommandRepeatOptions.ONE_TIME;

		/// <summary>
		/// Gets or sets the array of command data.
		/// </summary>
		public int[] Data { get; set; } = Array.Empty<int>();

		/// <summary>
		/// Clones the batch command item.
		/// </summary>
		/// <returns>A cloned instance of the batch command item.</returns>
		public object Clone()
		{
			// Data gets its own array copy, so changing the clone's command bytes never alters the
			// original item. SectionName is a string and needs no copy. The timestamp is carried
			// over rather than reset to the time of cloning.
			return new BatchCommandItem
			{
				Answer = Answer,
				Data = (int[])Data.Clone(),
				Timestamp = Timestamp,
				RepeatOptions = RepeatOptions,
				Index = Index,
				SectionIndex = SectionIndex,
				SectionName = SectionName,
				WithAnswer = WithAnswer,
				Target = Target,
				TargetType = TargetType
			};
		}
	}
}
