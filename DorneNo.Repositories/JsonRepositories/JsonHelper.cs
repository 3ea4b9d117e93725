/*
 * Loads an embedded resource from this assembly by file name and deserializes its JSON text into
 * the requested type. Nothing is cached, so each call yields a fresh object.
 */
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace DorneNo.Repositories.JsonRepositories
{
  internal static class JsonHelper
  {
    internal static T Read<T>(string filename)
    {
      string text;
      // The resource name is the fixed prefix plus filename. If no resource matches, the stream is
      // null, and StreamReader rejects it with an ArgumentNullException.
      using (var resource = typeof(JsonHelper).GetTypeInfo().Assembly.GetManifestResourceStream("DorneNo.Repositories.Json." + filename))
      {
        using (var streamReader = new StreamReader(resource))
        {
          text = streamReader.ReadToEnd();
        }
      }

      return JsonSerializer.Deserialize<T>(text);
    }
  }
}
