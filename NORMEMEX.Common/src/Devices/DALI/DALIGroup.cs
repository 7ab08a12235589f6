/*
 * Describes a numbered, named group, and GetDefaultList returns a new list of sixteen groups with
 * IDs 0 to 15 named "Group 0" to "Group 15".
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Devices.DALI
{
    public class DALIGroup
    {
        public int GroupID { get; set; }

        public string Name { get; set; }

        public static List<DALIGroup> GetDefaultList()
        {
            List<DALIGroup> deviceList = new List<DALIGroup>();
            for (int i = 0; i < 16; i++)
            {
                deviceList.Add(new DALIGroup(){Name = string.Format("Group {0}", i), GroupID = i});
            }

            return deviceList;
        }
    }
}
