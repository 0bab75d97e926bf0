/*
 * Label subclass carrying a plain, non-bindable FontFace value.
 */
using Xamarin.Forms;

namespace ValleRo
{
	public class ExtendedLabel : Label
	{
		public ExtendedLabel()
		{
		}

		public FontFace FontFace { get; set; }
	}
}
