// Stand-in for CoreText (Xamarin.Mac), which these machines lack: a font is its name and size.
namespace CoreText
{
	public class CTFont
	{
		public CTFont (string name, nfloat size)
		{
			Name = name;
			Size = size;
		}

		public string Name { get; }
		public nfloat Size { get; }
	}
}
