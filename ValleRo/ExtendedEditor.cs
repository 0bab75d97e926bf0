/*
 * Editor subclass adding a bindable Placeholder text property, empty by default, which bindings
 * and styles can set.
 */
using System;

using Xamarin.Forms;

namespace ValleRo
{
	public class ExtendedEditor : Editor
	{
		public ExtendedEditor()
		{
		}

		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create<ExtendedEditor, string>(view => view.Placeholder, String.Empty);
		public string Placeholder
		{

			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}
	}
}
