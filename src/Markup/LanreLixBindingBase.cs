using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;

namespace FenraNo.Markup
{
	/// <summary>
	/// This binding extension includes both the Microsoft DynamicResource and the binding. 
	/// </summary>
	/// <seealso cref="System.Windows.DynamicResourceExtension" />
	/// <seealso cref="System.ComponentModel.EditorBrowsableAttribute" />
	/// <seealso cref="System.ComponentModel.DesignerSerializationVisibilityAttribute" />
	public abstract class LanreLixBindingBase : DynamicResourceExtension
  {
    #region Fields

    /// <summary>
    /// Gets the binding parameters.
    /// </summary>
    /// <value>The binding parameters.</value>
    protected readonly Binding BindingParameters = new Binding();

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixBindingBase"/> class.
    /// </summary>
    protected LanreLixBindingBase()
      : base("__DummyKey__")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixBindingBase"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    protected LanreLixBindingBase(string path) : base("__DummyKey__")
    {
      // The base class only receives a placeholder key. ProvideValue is overridden and never calls
      // the base, so that key is never looked up.
      Path = new PropertyPath(path);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the binding parameters.
    /// </summary>
    protected Binding Binding
    {
      get
      {
        // Same instance as BindingParameters. All public binding properties write into it
        // directly.
        return BindingParameters;
      }
    }

    /// <summary>
    /// Gets or sets the binding path to the source property.
    /// </summary>
    /// <value>The path.</value>
    public PropertyPath Path
    {
      get
      {
        return BindingParameters.Path;
      }
      set
      {
        BindingParameters.Path = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the element to be used as the binding source object.
    /// </summary>
    /// <value>The name of the element.</value>
    public string ElementName
    {
      get
      {
        return BindingParameters.ElementName;
      }
      set
      {
        BindingParameters.ElementName = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that attempts to convert the data from the binding source format to the binding target format,
    /// and conversely from the target format to the source when the value is of type <see cref="System.Windows.Data.IValueConverter"/>.
    /// </summary>
    /// <value>The converter.</value>
    public virtual IValueConverter Converter
    {
      get
      {
        return BindingParameters.Converter;
      }
      set
      {
        BindingParameters.Converter = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates the direction of the data flow of this binding.
    /// </summary>
    /// <value>The mode.</value>
    public BindingMode Mode
    {
      get
      {
        return BindingParameters.Mode;
      }
      set
      {
        BindingParameters.Mode = value;
      }
    }

    /// <summary>
    /// Gets or sets the value to use when the binding is unable to return a value to set on the binding target property.
    /// This can happen in several cases.
    /// </summary>
    /// <value>The fallback value.</value>
    public object FallbackValue
    {
      get
      {
        return BindingParameters.FallbackValue;
      }
      set
      {
        BindingParameters.FallbackValue = value;
      }
    }

    /// <summary>
    /// Gets or sets the object to use as the binding source.
    /// </summary>
    /// <value>The source.</value>
    public object Source
    {
      get
      {
        return BindingParameters.Source;
      }
      set
      {
        BindingParameters.Source = value;
      }
    }


    /// <summary>
    /// Gets or sets a key for a resource for which to look up the object used as the value getof a System.Windows.DynamicResourceExtension.
    /// </summary>
    /// <value>The resource key.</value>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new object ResourceKey
    {
      // Hidden from designers and IntelliSense because the key is only a placeholder.
      get { return base.ResourceKey; }
      set { base.ResourceKey = value; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Sets the properties of the this object to <paramref name="binding"/> if they are not set.
    /// </summary>
    /// <param name="binding">The binding.</param>
    protected void SetPropertiesTo(Binding binding)
    {
      // Only fills properties the given binding lacks, so values set by the derived class win.
      // Mode is the exception: it is copied unconditionally and replaces any mode already on the
      // binding.
      if (binding.Path == null && Path != null) binding.Path = Path;
      if (binding.ElementName == null && ElementName != null) binding.ElementName = ElementName;
      if (binding.RelativeSource == null && BindingParameters.RelativeSource != null) binding.RelativeSource = BindingParameters.RelativeSource;
      if (binding.Converter == null && Converter != null)
        binding.Converter = Converter;
      if (binding.FallbackValue == DependencyProperty.UnsetValue && FallbackValue != DependencyProperty.UnsetValue) binding.FallbackValue = FallbackValue;
      if (binding.Source == null && Source != null) binding.Source = Source;
      // always
      binding.Mode = Mode;
    }

    /// <summary>
    /// Creates the resource binding.
    /// </summary>
    /// <param name="targetObject">The target object.</param>
    /// <param name="targetProperty">The target property.</param>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns></returns>
    protected abstract BindingBase CreateBinding(object targetObject,object targetProperty, IServiceProvider serviceProvider);

    /// <summary>
    /// Test if CreateBinding is valid and can create a binding. Else
    /// delegate to base class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns></returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // when run on Service-Context don't provide IServiceProvider (e.g. XAML-Designer)
      var provideValueTarget = LanreLixMarkupHelper.GetProvideValueTarget(serviceProvider, this);

      // No usable target, for example inside a template, returns the extension so it is evaluated
      // again for each instance.
      if (provideValueTarget == null)
        return this;

      object targetObject = provideValueTarget.TargetObject;
      object targetProperty = provideValueTarget.TargetProperty;

      // Only a dependency property on a DependencyObject can hold a binding. Other targets get the
      // extension object itself.
      if (targetProperty is DependencyProperty && targetObject is DependencyObject)
      {
        // ProvideValue on the binding attaches it and yields the expression for the target
        // property.
        return CreateBinding(targetObject, targetProperty, serviceProvider).ProvideValue(serviceProvider);
      }
      return this;
    }
    #endregion Methods
  }
}
