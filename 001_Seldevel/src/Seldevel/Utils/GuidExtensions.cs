using System;

namespace Seldevel.Utils
{
    /// <summary>GUIDs as Base32 text, the form session and request IDs take.</summary>
    public static class GuidExtensions
    {
        public static string ToBase32(this Guid guid) => global::Utils.C.A(guid.ToByteArray());

        public static string NewBase32Guid() => Guid.NewGuid().ToBase32();
    }
}
