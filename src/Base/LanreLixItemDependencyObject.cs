using System;
using System.ComponentModel;
using System.Windows;

using FenraNo.Data;

namespace FenraNo.Base
{
    /// <summary>
    /// Base object which fires events for dependency properties and INPC.
    /// Item needs the have a unique identifier which will be defined by ItemKey property
    /// </summary>
	public abstract class LanreLixItemDependencyObject : DependencyObject, INotifyPropertyChanged, SiIItemObject, SiIChildObject, SiIChildObjectInternal
	{
		/// <summary>
		/// Helper box for True.
		/// </summary>
		public static readonly object TrueBox = true;
		/// <summary>
		/// Helper box for False.
		/// </summary>
		public static readonly object FalseBox = false;

        /// <summary>
        /// Dependency property key
        /// </summary>
        private static readonly DependencyPropertyKey ItemKeyPropertyKey = DependencyProperty.RegisterReadOnly("ItemKey", typeof(object), typeof(LanreLixItemDependencyObject), new PropertyMetadata());
        /// <summary>
        /// Dependency property for ItemKey
        /// </summary>
        public static readonly DependencyProperty ItemKeyProperty = ItemKeyPropertyKey.DependencyProperty;
        /// <summary>
        /// ItemKey
        /// </summary>
		public object ItemKey
		{
			// Read-only dependency property; only derived classes can set it through the private
			// key.
			get { return GetValue(ItemKeyPropertyKey.DependencyProperty); }
			protected set { SetValue(ItemKeyPropertyKey, value); }
		}

        /// <summary>
        /// Dependency property for IsVisible
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(LanreLixItemDependencyObject), new FrameworkPropertyMetadata(TrueBox, OnIsVisibleChanged));
        /// <summary>
        /// IsVisible
        /// </summary>
		public bool IsVisible
		{
			// Defaults to true. A change runs the virtual hook but raises no PropertyChanged; it
			// is only reported through DependencyPropertyChanged.
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}
		/// <summary>
		/// Fires whenever IsVisibleChanged was changed changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private static void OnIsVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			((LanreLixItemDependencyObject)sender).OnIsVisibleChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Fires on IsVisible property changed
		/// </summary>
		/// <param name="eventArgs">Args</param>
		protected virtual void OnIsVisibleChanged(EventArgs eventArgs)
		{
		}

        /// <summary>
        /// Dependency property for IsEnabled
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(LanreLixItemDependencyObject), new FrameworkPropertyMetadata(TrueBox));
        /// <summary>
        /// IsEnabled
        /// </summary>
		public bool IsEnabled
		{
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

        /// <summary>
        /// Dependency property key
        /// </summary>
		private static readonly DependencyPropertyKey ParentPropertyKey = DependencyProperty.RegisterReadOnly("Parent", typeof(SiIItemsObject), typeof(LanreLixItemDependencyObject), new PropertyMetadata());
        /// <summary>
        /// Dependency property for Parent
        /// </summary>
		public static readonly DependencyProperty ParentProperty = ParentPropertyKey.DependencyProperty;
        /// <summary>
        /// Parent
        /// </summary>
		public SiIItemsObject Parent
		{
			// Written only through SiIChildObjectInternal.ParentInternal.
			get { return (SiIItemsObject)GetValue(ParentPropertyKey.DependencyProperty); }
		}
		/// <summary>
		/// Set Parent property onliy from Internal Interface
		/// </summary>
		SiIItemsObject SiIChildObjectInternal.ParentInternal
		{
			get { return (SiIItemsObject)GetValue(ParentPropertyKey.DependencyProperty); }
			set { SetValue(ParentPropertyKey, value); }
		}
		/// <summary>
		/// This is called whenever an item child property has been changed.
		/// </summary>
		/// <param name="item">Child Item</param>
		/// <param name="propertyName">What has changed</param>
		void SiIChildObjectInternal.OnItemPropertyChanged(SiIChildObject item, string propertyName)
		{
			// Notify yourself
			OnItemPropertyChanged(item, propertyName);
			// Notify parent
			SiIChildObjectInternal parent = (SiIChildObjectInternal)Parent;
			// Each ancestor receives the original changed item, not the intermediate child. A
			// parent that does not implement SiIChildObjectInternal makes the cast throw.
			if (parent != null)
				parent.OnItemPropertyChanged(item, propertyName);
		}


        /// <summary>
        /// Dependency property key
        /// </summary>
		private static readonly DependencyPropertyKey ContainerPropertyKey = DependencyProperty.RegisterReadOnly("Container", typeof(object), typeof(LanreLixItemDependencyObject), new PropertyMetadata());
        /// <summary>
        /// Dependency property for Container
        /// </summary>
		public static readonly DependencyProperty ContainerProperty = ContainerPropertyKey.DependencyProperty;
        /// <summary>
        /// Container
        /// </summary>
		public object Container
		{
			get { return GetValue(ContainerPropertyKey.DependencyProperty); }
		}
		/// <summary>
		/// Container
		/// </summary>
		object SiIChildObjectInternal.ContainerInternal
		{
			get { return GetValue(ContainerPropertyKey.DependencyProperty); }
			set { SetValue(ContainerPropertyKey, value); }
		}

        /// <summary>
        /// Will be fired on IDependecyProperty changed
        /// </summary>
        /// <param name="e">Args</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
            // Base runs first so dependency-property handling is complete before the event fires
            // for every property, including Parent and Container.
            base.OnPropertyChanged(e);
			if (DependencyPropertyChanged != null)
				DependencyPropertyChanged(this, e);
		}
        /// <summary>
        /// IDependecyProperty changed event
        /// </summary>
		public event PropertyChangedCallback DependencyPropertyChanged;
        /// <summary>
        /// INPC changed event called from GUI thread
        /// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes the INPC event of this object
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
		protected void OnPropertyChanged(String propertyName)
		{
			// The handler is copied to a local so an unsubscribe between the check and the call
			// cannot cause a null call.
			PropertyChangedEventHandler temp = PropertyChanged;
			if (temp != null)
				temp(this, new PropertyChangedEventArgs(propertyName));

			// Notify parent
			SiIChildObjectInternal parent = (SiIChildObjectInternal)Parent;
			// This item is passed on as the changed item, so every ancestor sees it.
			if (parent != null)
				parent.OnItemPropertyChanged(this, propertyName);
		}

        /// <summary>
        /// This is called whenever an item child property has been changed.
        /// </summary>
        /// <param name="item">Child Item</param>
        /// <param name="propertyName">What has changed</param>
        /// <remarks>ACHTUNG: Kann in einem abgeleiteten Objekt überladen werden: base.OnTreeItemPropertyChanged muss aber ebenfalls aufgerufen werden</remarks>
        protected virtual void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {

        }
	}
}
