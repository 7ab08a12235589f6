/*
 * Sends each DALI command in order through the shared DALIDevice, prefixing addressed items with a
 * target byte built from the short address, and stops at the first failed send.
 */
namespace NORMEMEX.Common.Devices.DALI
{
	public class BatchCommandExecutor
	{
		public static async Task<bool> Execute(int shortAddress, List<BatchCommandItem> items, Action<int> cb = null)
		{
			// Stays false when the list is empty.
			bool ret = false;
			double cmdCount = items.Count;
			double sentCount = 0;
			foreach (var item in items)
			{
				if (item.TargetType == DaliAddressType.NONE)
				{
					byte[] cmds = item.Data.Select(x => (byte)x).ToArray();
					DALISendDataResponse res = await DALIDevice.Instance.SendData(cmds, item.RepeatOptions);
					ret = res.success;
				}
				else
				{
					byte[] cmdData = item.Data.Select(x => (byte)x).ToArray();
					List<byte> cmds = new List<byte>(1) { (byte)DaliAddress.GetDaliAddressByType(shortAddress, item.TargetType) };
					cmds.AddRange(cmdData);
					DALISendDataResponse res = await DALIDevice.Instance.SendData(cmds.ToArray(), item.RepeatOptions);
					ret = res.success;
				}
				sentCount++;
				// Rounded percent of items sent, e.g. 1 of 3 gives 33; a failed item still reports
				// before the loop breaks.
				cb?.Invoke(Convert.ToInt32((sentCount / cmdCount) * 100));
				if (!ret)
					break;
			}
			return ret;
		}
	}
}
