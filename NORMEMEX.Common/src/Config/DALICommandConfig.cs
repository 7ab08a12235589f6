/*
 * Holds an exported DALI command batch and converts it to and from JSON with a source-generated
 * System.Text.Json context. Serialize writes the object as plain JSON. ParseConfigFile passes the
 * file bytes to EncryptTextHelper.DecryptEncryptedContent, deserializes the result, and turns any
 * thrown exception into null.
 */
#nullable enable

using System;
using System.Collections.Generic;
using NORMEMEX.Common.Devices.DALI;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Config
{
  public class DALICommandConfig
  {
    public int VersionCode { get; set; } 

    public string VersionName { get; set; } = string.Empty;

    public string Format { get; set; } = string.Empty;

    public Guid Id { get; set; } = Guid.Empty;

    public ulong GTIN { get; set; } = 0;

    /// <summary>
    /// Set to local time when the object is constructed, so a parsed file that lacks this property
    /// keeps the load time instead.
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.Now;

    public List<BatchCommandItem> Commands { get; set; } = new List<BatchCommandItem>();
  }

  [JsonSerializable(typeof(DALICommandConfig))]
  public partial class DALICommandConfigHelper : JsonSerializerContext
  {
    public static string Serialize(DALICommandConfig config)
    {
      return JsonSerializer.Serialize(config, Default.DALICommandConfig);
    }

    /// <summary>
    /// Reads an exported DALI config file (.edc: the JSON, encrypted in the EMF format); null when
    /// the bytes are not such a file.
    /// </summary>
    public static DALICommandConfig? ParseConfigFile(byte[] data)
    {
      try
      {
        var json = EncryptTextHelper.DecryptEncryptedContent(data);
        return json == null ? null : JsonSerializer.Deserialize(json, Default.DALICommandConfig);
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
