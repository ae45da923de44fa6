using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Text.RegularExpressions;

namespace FenraNo.Markup
{
	/// <summary>
	/// This extension creates only a Regex Object. It above all useful for Regex Styles, where are Regex-Object must be shared beween all Textboxes
	/// </summary>
	[ContentProperty("Pattern")]
	public class LanreLixRegexSource : MarkupExtension
	{
		/// <summary>
		/// Cached so every use of the same extension instance shares one Regex; changing Pattern or
		/// Options clears it.
		/// </summary>
		private Regex _regex;
		private string _pattern;
		private RegexOptions _options = RegexOptions.None;

		public LanreLixRegexSource() { }
		public LanreLixRegexSource(string pattern) { Pattern = pattern; }

		[ConstructorArgument("pattern")]
		public string Pattern
		{
			get { return _pattern; }
			set
			{
				if (_pattern != value)
				{
					_regex = null;
					_pattern = value;
				}
			}
		}

		public RegexOptions Options
		{
			get { return _options; }
			set
			{
				if (!(_options == value))
				{
					_regex = null;
					_options = value;
				}
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (_regex == null)
				_regex = new Regex(Pattern, Options);
			return _regex;
		}

	}
}
