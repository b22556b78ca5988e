/*
 * Deserializes a legacy workspace XML string into targets and summaries and marks which of them
 * are visible. FromPwsFile strips a fixed default namespace and adds an XML declaration, then uses
 * the parsed XDocument twice. XmlSerializer builds the object graph from it, and direct element
 * queries collect the UniqueIDs of targets flagged visible inside summaries. Those IDs then set
 * IsVisible on both the workspace targets and the summaries.
 */
using Import;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Seldevel.ViewModel {
    [Obfuscation(ApplyToMembers = true)]
    [XmlRoot("Workspace")]
    public class LegacyWorkspace {

        public static LegacyWorkspace FromPwsFile(string xmlContent) {
            XmlSerializer serializer = new XmlSerializer(typeof(LegacyWorkspace));

            // Removing the namespace lets both the serializer and the Element("Workspace")
            // lookups, which use names without a namespace, find the elements.
            string fixedXmlContent = xmlContent
                .Replace("xmlns=\"" + "http://tempuri.org/XMLSchema.xsd" + "\"", string.Empty);

            string xmlContentWithDecl = String.Concat("<?xml version=\"1.0\" encoding=\"utf-8\"?>", fixedXmlContent, "\r\n");
            XDocument document = XDocument.Parse(xmlContentWithDecl);

            LegacyWorkspace workspace = (LegacyWorkspace)serializer.Deserialize(document.CreateReader());

            // Targets with a null or empty TargetName are dropped before visibility is set, so
            // they never take part.
            workspace.Targets.RemoveAll(w => string.IsNullOrEmpty(w.TargetName));

            var summariesElement = document.Element("Workspace")?.Element("Summaries");
            // A file without Summaries is rejected, which also guarantees that selectedIds below
            // is not null.
            if (summariesElement == null)
                throw new WorkspaceImportException();

            // Visible IDs are read from Workspace/Summaries/Summary/Targets/Target elements with
            // IsVisible="true". Entries with an empty or missing UniqueID are ignored.
            var selectedIds = document.Element("Workspace")
                ?.Element("Summaries")
                ?.Elements("Summary")
                ?.Elements("Targets")
                ?.Elements("Target")
                ?.Where(e => e.Attribute("IsVisible")?.Value == "true")
                ?.Select(e => e.Attribute("UniqueID")?.Value)
                ?.Where(id => !string.IsNullOrEmpty(id))
                ?.ToArray();

            foreach (LegacyWorkspaceTarget legacyWorkspaceTarget in workspace.Targets) {
                // A target is visible when its UniqueID is among the visible summary-target IDs; a
                // Target with UniqueID "a" and IsVisible="true" under any Summary marks workspace
                // target "a" visible, and every other target is set false.
                legacyWorkspaceTarget.IsVisible = selectedIds.Contains(legacyWorkspaceTarget.UniqueID);
            }

            foreach (LegacyWorkspaceSummary legacyWorkspaceSummary in workspace.Summaries) {
                // Summaries are matched by their own UniqueID against the same ID set.
                legacyWorkspaceSummary.IsVisible = selectedIds.Contains(legacyWorkspaceSummary.UniqueID);
            }

            return workspace;
        }

        [XmlArray("Targets"), XmlArrayItem("Target")]
        public List<LegacyWorkspaceTarget> Targets { get; set; }

        [XmlArray("Summaries"), XmlArrayItem("Summary")]
        public List<LegacyWorkspaceSummary> Summaries { get; set; }

    }

    [Obfuscation(ApplyToMembers = true)]
    public class LegacyWorkspaceSummary {
        private int timeGraphTime;
        private string _summaryCaption;

        private int _allTargets;

        private string _uniqueID;

        private bool _isVisible;

        private List<LegacyWorkspaceTimeGraph> _timeGraphList;

        private List<LegacyWorskaceSummaryTarget> _targetList;

        [XmlAttribute("TimeGraphTime")]
        public int TimeGraphTime {
            get {
                return timeGraphTime;
            }
            set {
                timeGraphTime = value;
            }
        }

        [XmlAttribute("SummaryCaption")]
        public string SummaryCaption {
            get {
                return _summaryCaption;
            }
            set {
                _summaryCaption = value;
            }
        }

        [XmlAttribute("AllTargets")]
        public int AllTargets {
            get {
                return _allTargets;
            }
            set {
                _allTargets = value;
            }
        }

        [XmlAttribute("UniqueID")]
        public string UniqueID {
            get {
                return _uniqueID;
            }
            set {
                _uniqueID = value;
            }
        }

        /// <summary>
        /// Not bound to an XML attribute; FromPwsFile overwrites it after deserialization.
        /// </summary>
        public bool IsVisible {
            get {
                return _isVisible;
            }
            set {
                _isVisible = value;
            }
        }

        [XmlArray("TimeGraphs"), XmlArrayItem("TimeGraph")]
        public List<LegacyWorkspaceTimeGraph> TimeGraphs {
            get {
                return _timeGraphList;
            }
            set {
                _timeGraphList = value;
            }
        }

        [XmlArray("Targets"), XmlArrayItem("Target")]
        public List<LegacyWorskaceSummaryTarget> Targets {
            get {
                return _targetList;
            }
            set {
                _targetList = value;
            }
        }
    }
}
