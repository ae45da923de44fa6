using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;
using FenraNo.Manager;

namespace FenraNo.Markup
{
	/// <summary>
	/// Holds the resource sources that surround the markup extension at parse time, so the
	/// converter can later look up resources the way the element would.
	/// </summary>
	internal class LanreLixResourceSelectorContext : SiIResourceSelectorContext
	{
		#region Methods

		/// <summary>
		/// This always returns true and always sets the out value. Missing services throw from
		/// GetResourceDictionaries instead.
		/// </summary>
		internal static bool CreateResourceSelectorContext(IServiceProvider serviceProvider,
			out LanreLixResourceSelectorContext resourceSelectorContext, Type typeofMarkupExtension)
		{
			var context = new LanreLixResourceSelectorContext();
			context._sources = GetResourceDictionaries(serviceProvider, typeofMarkupExtension);
			resourceSelectorContext = context;
			return true;
		}

		/// <summary>
		/// Only the first FrameworkElement or FrameworkContentElement source is asked; its own
		/// lookup already walks up the tree to the application. Later element sources are skipped.
		/// Dictionaries are checked in order until one contains the key.
		/// </summary>
		public object TryFindResource(object resourceId)
		{
			object resultValue = null;
			var first = false;
			foreach(var source in _sources)
			{
				if(source is FrameworkContentElement)
				{
					if(first)
						continue;
					resultValue = ((FrameworkContentElement) source).TryFindResource(resourceId);
					first = true;
				}
				else if(source is FrameworkElement)
				{
					if(first)
						continue;
					resultValue = ((FrameworkElement) source).TryFindResource(resourceId);
					first = true;
				}
				else if(source is IDictionary)
				{
					var dictionary = (IDictionary) source;
					// Contains is used rather than a null check, so a key that maps to null stops
					// the search and returns null.
					if(dictionary.Contains(resourceId))
						return dictionary[resourceId];
				}
				if(resultValue != null)
					return resultValue;
			}
			// Application resources are searched here only when no element source was present,
			// because an element lookup already includes them.
			if(!first)
				return Application.Current.TryFindResource(resourceId);
			return null;
		}

		/// <summary>
		/// Collects the ambient resource holders of the objects currently being parsed: enclosing
		/// dictionaries, elements, and Style, template and Application Resources. The root object
		/// is added last. A missing schema or ambient service throws InvalidOperationException.
		/// </summary>
		internal static ICollection<object> GetResourceDictionaries(IServiceProvider serviceProvider, Type typeofMarkupExtension)
		{
			var schemaContextProvider = serviceProvider.GetService(typeof(IXamlSchemaContextProvider)) as IXamlSchemaContextProvider;
			if(schemaContextProvider == null)
				throw new InvalidOperationException(string.Format(MarkupExtensionNoContext, typeofMarkupExtension.Name,
					"IXamlSchemaContextProvider"));
			var ambientProvider = serviceProvider.GetService(typeof(IAmbientProvider)) as IAmbientProvider;
			if(ambientProvider == null)
				throw new InvalidOperationException(string.Format(MarkupExtensionNoContext, typeofMarkupExtension.Name,
					"IAmbientProvider"));
			var schemaContext = schemaContextProvider.SchemaContext;
			var frameworkElementType = schemaContext.GetXamlType(typeof(FrameworkElement));
			var styleType = schemaContext.GetXamlType(typeof(Style));
			var templateType = schemaContext.GetXamlType(typeof(FrameworkTemplate));
			var appType = schemaContext.GetXamlType(typeof(Application));
			var contentType = schemaContext.GetXamlType(typeof(FrameworkContentElement));
			var rdType = schemaContext.GetXamlType(typeof(ResourceDictionary));
			var typesToMatch = new[]
													 {
														 rdType,
														 contentType,
														 frameworkElementType
													 };

			var propsToMatch = new[]
													 {
														 styleType.GetMember("Resources"),
														 styleType.GetMember("BasedOn"),
														 templateType.GetMember("Resources"),
														 appType.GetMember("Resources")
													 };

			IEnumerable<AmbientPropertyValue> ambientPropertyValues = ambientProvider.GetAllAmbientValues(null, true, typesToMatch, propsToMatch);
			var ambientList = (List<AmbientPropertyValue>) ambientPropertyValues;
			var dicList = new FenraNo.Collections.LanreLixWeakReferenceList<object>(ambientList.Count);
			for(var i = 0; i < ambientList.Count; i++)
			{
				var value = ambientList[i];
				AddSource(dicList, value.Value);
			}
			var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
			if(rootProvider != null)
				AddSource(dicList, rootProvider.RootObject);
			return dicList;
		}

		/// <summary>
		/// A Style is expanded along its BasedOn chain, derived style first, so its keys win. For
		/// example, style B BasedOn A adds B.Resources and then A.Resources. Styles without
		/// resources add nothing.
		/// </summary>
		private static void AddSource(ICollection<object> dicList, object value)
		{
			if(value is Style)
			{
				for(var style = (Style) value; style != null; style = style.BasedOn)
				{
					var resources = style.Resources;
					if(resources != null)
						dicList.Add(resources);
				}
			}
			else
				dicList.Add(value);
		}

		#endregion Methods

		#region Fields

		/// <summary>
		/// {0} receives the extension's type name and {1} the name of the missing service.
		/// </summary>
		const string MarkupExtensionNoContext =
			"MarkupExtensionNoContext=Markup extension '{0}' requires '{1}' be implemented in the IServiceProvider for ProvideValue.";

		ICollection<object> _sources;

		#endregion Fields

		#region Constructors

		LanreLixResourceSelectorContext()
		{
		}

		#endregion Constructors
	}

	/// <summary>
	/// Markup extension that provides a converter which selects a resource or a translated string by the bound value.
	/// </summary>
	public class LanreLixResourceSelectorExtension : MarkupExtension
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixResourceSelectorExtension"/> class.
    /// </summary>
    public LanreLixResourceSelectorExtension()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixResourceSelectorExtension"/> class.
    /// </summary>
    /// <param name="format">The format that is added to <see cref="StringFormat"/>.</param>
    public LanreLixResourceSelectorExtension(string format)
    {
      StringFormat = format;
    }
    #endregion Constructors

    #region Properties
    /// <summary>
    /// A format reader that will be used to format the result.
    /// </summary>
    [ConstructorArgument("format")]
    public string StringFormat { get; set; }

    /// <summary>
    /// Find the resource or local method by using the context of the type with its assembly
    /// </summary>
		public Type TypeInTargetAssembly { get; set; }

    /// <summary>
    /// The value that will be used if the resource lookup fails.
    /// </summary>
    public object DefaultValue { get; set; }

    /// <summary>
    /// The key that will be used if the resource lookup fails — i.e. the fallback key.
    /// </summary>
    public object DefaultKey { get; set; }

    /// <summary>
    /// Defines whether the resources of the context should be also searched. Default is false.
    /// </summary>
    public bool UseAlsoContextResources { get; set; }
    /// <summary>
    /// A regular expression that will be used before the default key is used.
    /// </summary>
    public string RegexPattern { get; set; }

    /// <summary>
    /// The replacement string that uses Replace <see cref="LanreLixResourceSelectorConverter.RegexPattern"/> before
    /// the default key is used.
    /// </summary>
    public string RegexReplacement { get; set; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// When implemented in a derived class, returns an object that is set as the value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
    /// <returns>
    /// The object value to set on the property where the extension is applied.
    /// </returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // The surrounding resources are captured only when requested. Otherwise the converter
      // searches application resources alone.
      if(UseAlsoContextResources)
      {
        var valueTarget = LanreLixMarkupHelper.GetProvideValueTarget(serviceProvider, this);
        // Without a usable target, for example while a template is parsed, the extension itself is
        // returned so it can be applied again later.
        if(valueTarget == null)
          return this;
        LanreLixResourceSelectorContext r;
        if(LanreLixResourceSelectorContext.CreateResourceSelectorContext(serviceProvider, out r, GetType()))
        {
          return new LanreLixResourceSelectorConverter(r)
          {
            StringFormat = StringFormat,
            TypeInTargetAssembly = TypeInTargetAssembly,
            DefaultKey = DefaultKey,
            DefaultValue = DefaultValue,
            RegexPattern = RegexPattern,
            RegexReplacement = RegexReplacement
          };
        }
      }

      return new LanreLixResourceSelectorConverter
      {
        StringFormat = StringFormat,
        TypeInTargetAssembly = TypeInTargetAssembly,
        DefaultKey = DefaultKey,
        DefaultValue = DefaultValue,
        RegexPattern = RegexPattern,
        RegexReplacement = RegexReplacement
      };
    }
    #endregion Methods
  }

	/// <summary>
	/// Resource lookup converter for the <see cref="LanreLixResourceSelectorExtension"/>
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	public class LanreLixResourceSelectorConverter : IValueConverter
  {
    #region Fields

    LanreLixResourceSelectorContext _resourceContext;
    Regex _regex;

    #endregion Fields

    #region Constructors

    internal LanreLixResourceSelectorConverter(LanreLixResourceSelectorContext resourceContext)
    {
      _resourceContext = resourceContext;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixResourceSelectorConverter"/> class.
    /// </summary>
    public LanreLixResourceSelectorConverter()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixResourceSelectorConverter"/> class.
    /// </summary>
    /// <param name="format">The format.</param>
    public LanreLixResourceSelectorConverter(string format)
    {
      StringFormat = format;
    }

    #endregion Constructors

    #region Properties


    /// <summary>
    /// A format reader that will be used to format the result.
    /// </summary>
    public string StringFormat { get; set; }

    /// <summary>
    /// Find the resource or local method by using the context of the type with its assembly
    /// </summary>
	public Type TypeInTargetAssembly { get; set; }

    /// <summary>
    /// The value that will be used if the resource lookup fails.
    /// </summary>
    public object DefaultValue { get; set; }

    /// <summary>
    /// The key that will be used if the resource lookup fails — i.e. the fallback key.
    /// </summary>
    public object DefaultKey { get; set; }

    /// <summary>
    /// A regular expression that will be used before the default key is used.
    /// </summary>
    public string RegexPattern
    {
      get
      {
        return _regex != null ? _regex.ToString() : null;
      }
      set
      {
        // Setting the same pattern again does not recompile it, and null clears it. An invalid
        // pattern throws ArgumentException from the Regex constructor when the property is set.
        if(RegexPattern == value)
          return;
        _regex = value == null ? null : new Regex(value);
      }
    }

    /// <summary>
    /// The replacement string that uses Replace <see cref="LanreLixResourceSelectorConverter.RegexPattern"/> before
    /// the default key is used.
    /// </summary>
    public string RegexReplacement { get; set; }

    #endregion Properties

    #region Methods

		/// <summary>
		/// A string key starting with "IDS", ignoring case, is treated as a text ID and sent to the
		/// language manager instead of the resources.
		/// </summary>
		private object FindResource(object key, Type targetType, object parameter)
    {
      if(key == null)
        return null;
      var skey = key as string;
      if(skey != null)
      {
        // Only plain string keys reach this test. A ComponentResourceKey built from
        // TypeInTargetAssembly never gets translated.
        if(skey.StartsWith("IDS", StringComparison.OrdinalIgnoreCase))
        {
          return LanreLixLanguageManager.TranslateString(skey, null);
        }
      }
      // With a context, the lookup follows the sources captured at parse time. Without one, only
      // application-level resources are searched.
      return _resourceContext != null
        ? _resourceContext.TryFindResource(key)
        : Application.Current.TryFindResource(key);
    }

    /// <summary>
    /// Converts a value.
    /// </summary>
    /// <param name="value">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object key;
      string format = StringFormat;
      // Without a format or regex, the raw value is the key, so non-string keys such as enum
      // values keep their type. Otherwise the value is formatted. For example, "Icon{0}" with 3
      // gives "Icon3".
      if(format == null && _regex == null)
      {
        key = value;
      }
      else
      {
        if(string.IsNullOrEmpty(format))
          format = "{0}";
        key = string.Format(format, value);
      }
      // The cast holds because a regex forces the string.Format branch above. A null replacement
      // deletes the matches, so pattern \d+ turns "Item42" into "Item".
      if(_regex != null)
        key = _regex.Replace((string) key, RegexReplacement ?? string.Empty);

      var resourceTargetType = TypeInTargetAssembly;
      // Wrapping the key lets it match resources declared with a ComponentResourceKey for that
      // type and ID.
      if(resourceTargetType != null)
        key = new ComponentResourceKey(resourceTargetType, key);

      object resource = FindResource(key, targetType, parameter);
      // A found resource is used only if it fits the target type. A null result never fits, so it
      // falls through to the defaults.
      if(targetType.IsInstanceOfType(resource))
      {
        return resource;
      }
      // DefaultKey is looked up as given, without format, regex or ComponentResourceKey wrapping.
      if(DefaultKey != null)
      {
        resource = FindResource(DefaultKey, targetType, parameter);
        if(targetType.IsInstanceOfType(resource))
          return resource;
      }
      // DefaultValue is returned without checking it against the target type.
      if(DefaultValue != null)
        return DefaultValue;

      // For text targets something is always shown: a resource of another type, else the raw
      // value, else the computed key.
      if(targetType == typeof(string))
        return System.Convert.ToString(resource ?? value ?? key);
      if(value == null)
        return DependencyProperty.UnsetValue;
      if(targetType.IsInstanceOfType(value))
        return value;
      // UnsetValue makes the binding use its FallbackValue or the property default.
      return DependencyProperty.UnsetValue;
    }

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion Methods
  }
}
