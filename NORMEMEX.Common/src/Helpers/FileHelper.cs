using System.IO.Compression;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;using System.Text.Json;using System.IO; using NORMEMEX.Common.Mapping;
namespace NORMEMEX.Common.Helpers;public class FileHelper{}
