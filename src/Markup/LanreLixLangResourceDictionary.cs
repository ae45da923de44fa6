/*
 * A resource dictionary that loads a culture-specific variant of its Source. Setting Source or
 * Delimiter reloads it, except between BeginInit and EndInit, where loading waits for EndInit so
 * that both XAML properties are known first. Loading tries the full UI culture name, then the
 * two-letter language, then Source as given.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;

namespace FenraNo.Markup
{
	public class LanreLixLangResourceDictionary :
		 ResourceDictionary,
		 ISupportInitialize
	{
		private Uri _source;
		private bool _inInit;
		private String _delimiter = ".";

		/// <summary>
		/// Hides the base Source so the Uri given here is kept as the pattern, while base.Source
		/// receives the localised Uri.
		/// </summary>
		public new Uri Source
		{
			get
			{ return _source; }
			set
			{
				if (_source == value) return;

				_source = value;
				LoadResources(value, _delimiter);
			}
		}

		[DefaultValue(".")]
		public String Delimiter
		{
			get
			{ return _delimiter; }
			set
			{
				if (_delimiter == value) return;
				_delimiter = value;
				LoadResources(_source, value);
			}
		}

		void ISupportInitialize.BeginInit()
		{
			_inInit = true;
			base.BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			try
			{
				_inInit = false;
				LoadResources(_source, _delimiter);
			}
			finally
			{
				base.EndInit();
			}
		}

		private void LoadResources(Uri uri, String delimiter)
		{
			if (_inInit)
			{
				return;
			}

			if (uri == null)
			{
				Clear();
				return;
			}

			String uriString = uri.ToString();
			// With "/" the culture becomes a folder, so "Res/Strings.xaml" turns into
			// "Res/{0}/Strings.xaml"; otherwise the delimiter and culture go before the extension,
			// so with "." it becomes "Res/Strings.{0}.xaml".
			if (_delimiter == "/")
				uriString = Path.GetDirectoryName(uriString) + "/{0}/" + Path.GetFileName(uriString);
			else
				uriString = uriString.Substring(0, uriString.Length - Path.GetExtension(uriString).Length) + delimiter + "{0}" + Path.GetExtension(uriString);

			CultureInfo culture = CultureInfo.CurrentUICulture;
			UriKind uriKind = uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative;

			// Any exception while loading counts as a miss; for en-US a failed load tries "en" and
			// then the original Uri.
			try
			{
				base.Source = new Uri(String.Format(uriString, culture.Name), uriKind);
				return;
			}
			catch
			{
			}

			if (culture.Name.Length > 2)
			{
				try
				{
					base.Source = new Uri(String.Format(uriString, culture.TwoLetterISOLanguageName), uriKind);
					return;
				}
				catch
				{
				}
			}

			base.Source = uri;
		}
	}
}
