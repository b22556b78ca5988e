using System;

namespace Seldevel.Utils
{
    /// <summary>GUIDs as Base32 text, the form session and request IDs take.</summary>
    public static class GuidExtensions
    {
        public static string ToBase32(this Guid guid) => global::Utils.Base32.Encode(guid.ToByteArray());

        public static string NewBase32Guid() => Guid.NewGuid().ToBase32();
    }
}

namespace Seldevel.Utils
{
    public static class SerializedException
    {
        /// <summary>An exception as its JSON tells it: its message and type name.</summary>
        public static System.Exception DeserializeFromString(string json, object context)
        {
            var data = Newtonsoft.Json.Linq.JObject.Parse(json);
            return new System.Exception((string)data["Message"] + " (" + (string)data["Type"] + ")");
        }
    }
}
