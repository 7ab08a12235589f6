namespace NORMEMEX.Common.Devices.DALI
{
	/// <summary>
	/// Represents a node in a batch task, containing information about the DALI node and device identification.
	/// </summary>
	public class BatchTaskNode
	{
		/// <summary>
		/// Gets or sets the DALI node associated with the batch task.
		/// </summary>
		public DALINode Node { get; set; } = new DALINode();

		/// <summary>
		/// Gets or sets the DALI device identification associated with the batch task.
		/// </summary>
		public DALIDeviceIdent DeviceIdent { get; set; } = new DALIDeviceIdent();
	}
}
