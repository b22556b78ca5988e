/*
 * Holds mutable state for one import: a title, an active flag and a list of string items.
 */
using System.Collections.Generic;

namespace DataAccess
{
	public class ImportState
	{
		string title;

		public string Title
		{
			get => title;
			set => title = value;
		}

		bool isActive;

		public bool IsActive
		{
			get => isActive;
			set => isActive = value;
		}

		/// <summary>
		/// Callers edit this list in place; the field is readonly, so the list is never swapped
		/// out.
		/// </summary>
		readonly List<string> items = new List<string>();

		public List<string> Items
		{
			get => items;
		}
	}
}
