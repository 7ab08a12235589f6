/*
 * Describes a DALI scene by ID, intensity and colour temperature; GetDefaultList builds the
 * default set.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Devices.DALI;

public class DALIScene
{
    public int SceneID { get; set; }
    public int Intensity { get; set; } = 100;
    public int ColorTemperature { get; set; } = 2700;

    public static List<DALIScene> GetDefaultList()
    {
        var sceneList = new List<DALIScene>();
        // Builds sixteen entries with IDs 0 through 15, each at intensity 100 and 2700.
        for (int i = 0; i < 16; i++)
        {
            sceneList.Add(new DALIScene
            {
                SceneID = i,
                Intensity = 100,
                ColorTemperature = 2700,
            });
        }
        return sceneList;
    }
}
