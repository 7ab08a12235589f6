/*
 * Finds a resource file by checking fixed relative directories in order. It returns the first
 * existing path, or an empty string when none contain the file.
 */
using System.Collections.Generic;
using System.IO;

namespace NORMEMEX.Common.Programs
{
	public class ProgramHelper
	{
		public static string FindResourcesPath(string fileName)
		{
			// Relative to the current working directory; the first match wins.
			List<string> paths = new List<string> { "./Resources", "../../../../Resources", "../../../../../Resources" };

			foreach (var path in paths)
			{
				if (File.Exists(Path.Combine(path, fileName)))
				{
					return Path.Combine(path, fileName);
				}
			}

			return "";
		}
	}
}
