namespace LocalizationResources
{
	/// <summary>
	/// The program's localized texts (English), one property for each text the code shows.
	/// </summary>
	public static class Strings
	{
		public static string DialogOkayButton => "OK";

		public static string DialogCancelButton => "Cancel";
	}
}
