using System.Reflection;
using System.Xml.Serialization;

namespace Seldevel.ViewModel
{
    /// <summary>A traced target of a legacy workspace; its session file is named after UniqueID.</summary>
    [Obfuscation(ApplyToMembers = true)]
    public class LegacyWorkspaceTarget
    {
        [XmlAttribute("TargetName")]
        public string TargetName { get; set; }

        [XmlAttribute("UniqueID")]
        public string UniqueID { get; set; }

        /// <summary>Set by FromPwsFile from the summaries' visibility flags.</summary>
        [XmlIgnore]
        public bool IsVisible { get; set; }
    }

    [Obfuscation(ApplyToMembers = true)]
    public class LegacyWorkspaceTimeGraph
    {
        [XmlAttribute("UniqueID")]
        public string UniqueID { get; set; }
    }

    [Obfuscation(ApplyToMembers = true)]
    public class LegacyWorskaceSummaryTarget
    {
        [XmlAttribute("UniqueID")]
        public string UniqueID { get; set; }

        [XmlAttribute("IsVisible")]
        public bool IsVisible { get; set; }
    }
}
