namespace LocalizationResources
{
	/// <summary>
	/// The program's localized texts (English), one property for each text the code shows.
	/// </summary>
	public static class Strings
	{
		public static string DialogOkayButton => "OK";

		public static string DialogCancelButton => "Cancel";

		public static string PP2FileDialogSaveTitle => "Save Session File";

		public static string PP2FileDialogOpenTitle => "Open Session File";

		public static string PP2FileLoading => "Loading session file...";

		public static string PP2FileLoadingCancelButton => "Cancel";

		public static string TextFileExportSaveDialogTitle => "Export as Text";

		public static string ExportVisibleRange => "Visible Range";

		public static string ExportWholeSession => "Whole Session";

		public static string ImageExportDialogTitle => "Export Image";

		public static string ImageExportWatermark => "Seldevel {0}";

		public static string InvalidTraceTarget => "Invalid trace target";

		public static string TargetChangeDuringTraceMessage => "The target cannot be changed while tracing in free mode.";

		public static string TraceGraphRoundTrip => "Round Trip";

		public static string HostColumnTitle => "Host";

		public static string AddToGraphMenuItem => "Add to Time Graph";

		public static string ImportErrorMessage => "The session file could not be opened.";

		public static string ImportErrorDetail => "It is damaged, or this edition cannot open it.";

		public static string CloudConnectControllerDeprecatedMessage => "Controller configuration links are no longer supported.";

		public static string CloudConnectConfigInUseMessage => "This computer is already configured for Cloud Connect.";

		public static string CloudConnectReplaceConfigMessage => "Replace the current Cloud Connect configuration with the one in this link?";

		public static string CloudConnectWindowTitle => "Cloud Connect";

		public static string ThisComputerSentinel => "This Computer";

		public static string ManageSentinelsItem => "Manage Agents...";
	}
}
