namespace FenraNo
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Xml;
	using System.Xml.XPath;
	using System.ComponentModel;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using System.Windows.Markup;
	using System.Drawing;	// Bitmap
	using System.IO;		// MemoryStream
	using System.Reflection;	// FieldInfo
	using System.Threading;
	using System.Windows.Data;
	using System.Windows.Threading;

	/// <summary>
	/// 静的なツール機能を提供する FenraNo ライブラリのヘルパークラスです。
	/// </summary>
	/// <remarks>
	/// <para>　</para>
	/// <para><b>■ All classes</b></para>
	/// <para>LanreLixWpfTools</para>
	/// <para>LanreLixWindowTools</para>
	/// <para>LanreLixFloatingWindow</para>
	/// <para>LanreLixWindowCommands</para>
	/// <para>LanreLixViewport2DVisual3D</para>
	/// <para>LanreLixVisualGeometry3D</para>
	/// <para>LanreLixScreenCaptureAdorner</para>
	/// <para>LanreLixResourceTools</para>
	/// <para>LanreLixRelativeAdorner</para>
	/// <para>LanreLixRenderTargetBitmap</para>
	/// <para>LanreLixPropertyChangeNotifier</para>
	/// </remarks>
	public static class LanreLixWpfTools
	{
		// プロパティのチェック用
		/// <summary>
		/// obj (または obj が Type の時はその型) から propertyName の名前を持つ DependencyProperty を返します。
		/// </summary>
		public static DependencyProperty GetProperty(object obj, string propertyName)
		{
			// A Type argument is searched as the type itself, not as System.RuntimeType.
			return GetProperty((obj is Type) ? (Type)obj : obj.GetType(), propertyName);
		}

		/// <summary>
		/// type の公開静的フィールドから propertyName の名前を持つ DependencyProperty を探して返します。
		/// 見つからない時は null を返します。
		/// </summary>
		public static DependencyProperty GetProperty(Type type, string propertyName)
		{
			// FlattenHierarchy includes static fields from base classes, so inherited dependency
			// properties are found too.
			foreach (var field in type.GetFields(
				BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy))
			{
				if (field.FieldType == typeof(DependencyProperty)) {
					DependencyProperty p = (DependencyProperty)field.GetValue(null);
					// This compares with the registered property name, not the field name, e.g.
					// "Width" rather than "WidthProperty".
					if (p != null && propertyName.Equals(p.Name, StringComparison.InvariantCulture))
						return p;
				}
			}
			return null;
		}

		// ・GetName
		/// <summary>
		/// obj の名前を返します。名前がつけられない時は、obj の型名が返されます。
		/// </summary>
		/// <param name="obj">名前を返す obj。</param>
		/// <param name="orTypeName">名前がつけれらない時、型名を返すか。</param>
		/// <returns>obj の名前。</returns>
		public static string GetName(object obj, bool orTypeName = true)
		{
			if (obj == null) throw new ArgumentNullException("obj");
			string s = "Name";
			// The component name from a site comes first. Reflection is used only when there is no
			// site name.
			object o = TypeDescriptor.GetComponentName(obj, false);
			if (o == null) {
				// RuntimeNamePropertyAttribute names the property that holds x:Name. Otherwise
				// "Name" is assumed.
				var cas = obj.GetType().GetCustomAttributes(typeof(RuntimeNamePropertyAttribute), true);
				if (cas != null && cas.Length > 0)
					s = ((RuntimeNamePropertyAttribute)cas[0]).Name;	// "Name"
				o = GetValueUsingReflection(obj, s);
			}
			// GetValueUsingReflection returns UnsetValue when the property does not exist, so that
			// is treated like null.
			if (o == null || o == DependencyProperty.UnsetValue) return orTypeName ? obj.GetType().FullName : null;
			return o.ToString();
		}

		// ・CanExecuteCommand
		internal static bool CanExecuteCommand(ICommand command, object parameter, IInputElement target)
		{
			var rc = command as RoutedCommand;
			// A RoutedCommand is checked against the given target, not against the element that
			// has keyboard focus.
			if (rc != null) return rc.CanExecute(parameter, target);
			return command.CanExecute(parameter);
		}

		// ・ExecuteCommand
		internal static void ExecuteCommand(ICommand command, object parameter, IInputElement target)
		{
			var rc = command as RoutedCommand;
			if (rc != null) {
				// Execute runs only when CanExecute is true, so a disabled command does nothing.
				if (rc.CanExecute(parameter, target)) {
					rc.Execute(parameter, target);
				}
			}
			else if (command.CanExecute(parameter)) {
				command.Execute(parameter);
			}
		}

		/// <summary>
		/// ディスパッチャーに溜まっている Background 以上の優先度の処理を実行させます。
		/// </summary>
		public static void DoEvents()
		{
			// Invoke is synchronous at Background priority. It returns only after queued work at
			// higher priority has run.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
		}

		#region CreateUIElement

		/// <summary>
		/// 指定した source から、UI エレメントを作成します。
		/// </summary>
		/// <param name="source">元になる UIElement、Style、または ControlTemplate。</param>
		public static UIElement CreateUIElement(object source)
		{
			// A UIElement is copied, never returned as it is, so the result can be parented again.
			if (source is UIElement) return CloneUIElement((UIElement)source);
			if (source is Style) {
				var style = (Style)source;
				var type = style.TargetType;
				if (type != null) {
					// TargetType must be a Control with a public parameterless constructor, or
					// this throws.
					var control = (Control)Activator.CreateInstance(type);
					control.Style = style;
					return control;
				}
			}
			else if (source is ControlTemplate) {
				var template = (ControlTemplate)source;
				var type = template.TargetType;
				if (type != null) {
					var control = (Control)Activator.CreateInstance(type);
					control.Template = template;
					return control;
				}
			}
			// A Style or template without a TargetType, or any other source, gives null.
			return null;
		}

		/// <summary>
		/// UIElement を複製します。
		/// </summary>
		/// <param name="orig">複製する UIElement。</param>
		/// <returns>複製されたインスタンス。</returns>
		public static UIElement CloneUIElement(UIElement orig)
		{
			if (orig == null) return null;
			// The copy is a XAML round trip. Only what XamlWriter can serialize is copied, so
			// event handlers are lost, for example.
			string st = XamlWriter.Save(orig);
			StringReader sr = new StringReader(st);
			XmlReader xmlReader = XmlReader.Create(sr, new XmlReaderSettings());
			return (UIElement)XamlReader.Load(xmlReader);
		}

		#endregion

		#region Find Name Methods

		/// <summary>
		/// 指定した型で、テンプレート内のビジュアルツリーの子エレメントを探します。
		/// </summary>
		/// <param name="type">検索する子エレメントの型。</param>
		/// <param name="templatedParent">検索の基準となる親エレメント。</param>
		/// <returns>条件に一致した子エレメントが見つけるとそのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static DependencyObject FindChildByTypeInTemplate(Type type, FrameworkElement templatedParent)
		{
			if (templatedParent == null) throw new ArgumentNullException("templatedParent");
			foreach (var obj in LanreLixVisualTreeTools.FindChildren(templatedParent, type))
			{
				var fe = obj as FrameworkElement;
				// A FrameworkElement matches only when it was created by the template of
				// templatedParent. This skips same-typed elements from nested templates.
				if (fe != null) { if (fe.TemplatedParent == templatedParent) return fe; }
				else return obj;
			}
			return null;
		}

		// ・FindName
		/// <summary>
		/// 指定した name と一致するエレメントを element のビジュアルツリー上から探します。
		/// </summary>
		/// <param name="name">検索するエレメント名。</param>
		/// <param name="element">検索を開始する基点のエレメント。</param>
		/// <returns>見つかったエレメント。</returns>
		public static DependencyObject FindName(string name, DependencyObject element)
		{
			if (name == null) throw new ArgumentNullException("name");
			if (element == null) throw new ArgumentNullException("element");
			DependencyObject find = null;
			FrameworkElement fe = LanreLixVisualTreeTools.GetVisualOf(element) as FrameworkElement;
			if (fe != null) {
				// The element itself is returned on a name match, not its visual.
				if (name.Equals(fe.Name, StringComparison.InvariantCulture)) return element;
				else find = fe.FindName(name) as DependencyObject;
			}
			if (find == null) {
				DependencyObject pvis = null;
				DependencyObject vis = element;
				// The next step searches the subtree under element breadth-first.
				find = LanreLixVisualTreeTools.FindChild(vis, name);
				while (find == null && vis != null) {
					pvis = vis;
					// Each step up searches the other branches of the new parent, skipping the
					// branch already searched, so the nearest match in the tree wins.
					vis = VisualTreeHelper.GetParent(pvis);
					if (vis == null) break;
					var children = LanreLixVisualTreeTools.FindChildrenInternal
						(LanreLixVisualTreeTools.GetChildren(vis, pvis), null, name).GetEnumerator();
					if (children.MoveNext()) return children.Current;
				}
			}
			return find;
		}

		// ・FindByPathName
		/// <summary>
		/// 指定した name から baseElement を含めたビジュアルツリー上から探します。
		/// 検索する name は . で区切って指定することができます。
		/// baseElement が null か指定されなかった時は Applicatio.Current.MainWindow が
		/// 検索の基点になります。
		/// </summary>
		/// <param name="name">検索するエレメント名。. で連続して指定可能。</param>
		/// <param name="baseElement">検索を開始する基点のエレメント。このパラメーターを null にすると Applicatio.Current.MainWindow が基点になります。</param>
		/// <returns>見つかったエレメント。</returns>
		public static DependencyObject FindByPathName(string name, DependencyObject baseElement)
		{
			// With no base element, the search starts at the main window. This needs
			// Application.Current to exist.
			DependencyObject dobj = baseElement ?? Application.Current.MainWindow;
			// For example, "Panel1.Button1" finds Panel1 from the base, then Button1 starting from
			// Panel1.
			var eles = name.Split('.');
			foreach (var ele in eles) {
				// A segment that is not found ends the search with null.
				if (dobj == null) return null;
				dobj = FindName(ele, dobj);
			}
			return dobj;
		}

		#endregion

		// ・GetValue
		/// <summary>
		/// PropertyGroupDescription を利用して propertyNamePath から
		/// プロパティーの値を取得します。プロパティの値を取得するには
		/// 通常は GetValueUsingReflection を使用してください。
		/// </summary>
		/// <returms>プロパティの値、プロパティが見つからなかった場合は DependencyProperty.UnsetValue。</returms>
		public static object GetValue(object item, string propertyNamePath)
		{
			var pgd = new PropertyGroupDescription(propertyNamePath);
			// This uses binding path syntax, so nested paths such as "Address.City" work.
			return pgd.GroupNameFromItem(item, 0, null);
		}

		/// <summary>
		/// リフレクションで、引数の item から propertyName のプロパティを呼び出します。
		/// </summary>
		/// <returms>プロパティの値、プロパティが見つからなかった場合は DependencyProperty.UnsetValue。</returms>
		public static object GetValueUsingReflection(object item, string propertyName)
		{
			if (item != null && propertyName != null) {
				var type = item.GetType();
				// NonPublic is included, so internal and private instance properties are read too.
				var pi = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (pi != null) return pi.GetValue(item);
			}
			return DependencyProperty.UnsetValue;
		}

		// ・ListNotCollapsed
		/// <summary>
		/// 引数の children が示すコレクションのうち、Visibility が
		/// Visibility.Collapsed でない UIElement と UIElement3D を抽出して返します。
		/// </summary>
		/// <param name="children">対象のコレクション。</param>
		/// <returms>見つかったエレメント。</returms>
		public static IList<DependencyObject> ListNotCollapsed(System.Collections.IEnumerable children)
		{
			List<DependencyObject> list = new List<DependencyObject>();
			foreach (var ele in children) {
				var uie = ele as UIElement;
				if (uie != null) {
					if (uie.Visibility != Visibility.Collapsed) list.Add(uie);
				}
				else {
					var uie3d = ele as UIElement3D;
					if (uie3d != null) {
						if (uie3d.Visibility != Visibility.Collapsed) list.Add(uie3d);
					}
				}
			}
			return list;
		}

		class BindingTarget : DependencyObject
		{
			public static readonly DependencyProperty PropProperty
				= DependencyProperty.Register("Prop", typeof(object), typeof(BindingTarget));

			public object Prop
			{
				get { return GetValue(PropProperty); }
				set { SetValue(PropProperty, value); }
			}
		}

		/// <summary>
		/// 引数のオブジェクトが数値型の場合 true、違う場合は false を返します。
		/// </summary>
		/// <param name="value">調査するオブジェクト</param>
		public static bool IsNumType(this object value)
		{
			// Char, Boolean and String are IConvertible but are not counted as numbers.
			var ic = value as IConvertible;
			if (ic != null) {
				switch (ic.GetTypeCode()) {
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 引数の Type が数値型の場合 true、違う場合は false を返します。
		/// </summary>
		/// <param name="type">調査するオブジェクト</param>
		public static bool IsNumType(Type type)
		{
			if (type != null) {
				// A Nullable<int> is not counted, because its type code is Object.
				switch (Type.GetTypeCode(type)) {
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// VisualTreeHelper の GetContentBounds を呼び出して 渡された visual
		/// のコンテンツの境界を取得します。返された領域は、渡された visual の
		/// 境界ボックスで測定されます。
		/// </summary>
		/// <param name="visual">コンテンツの境界を返す System.Windows.Media.Visual オブジェクト。</param>
		/// <returns>
		/// コンテンツの境界。境界が空の FrameworkElement では RenderSize の領域、
		/// visual が Visual でない時は Rect.Empty を返します。
		/// </returns>
		public static Rect GetContentBounds(this DependencyObject visual)
		{
			var v = visual as Visual;
			if (v == null) return Rect.Empty;
			var rect = VisualTreeHelper.GetContentBounds(v);
			// A FrameworkElement with no drawn content, such as a bare panel, reports its
			// RenderSize instead of an empty rect.
			if (rect.IsEmpty) {
				var fe = v as FrameworkElement;
				if (fe != null) return new Rect(fe.RenderSize);
			}
			return rect;
		}

		/// <summary>
		/// source エレメントの DataContext へのアクセスを提供する
		/// オブジェクトを返します。source が null もしくは source の型が
		/// FrameworkElement または FrameworkContentElement 以外であり、
		/// throwsError が true の場合 ArgumentException 例外が発生します。
		/// 引数が不正、source の型が FrameworkElement または FrameworkContentElement
		/// 以外の場合は、throwsError が true の場合は ArgumentException 例外が発生、
		/// throwsError が false の場合は null を返します。
		/// </summary>
		public static object GetDataContext(DependencyObject source, bool throwsError = false)
		{
			if (source == null) {
				if (throwsError) throw new ArgumentNullException("source");
				return null;
			}
			var fe = source as FrameworkElement;
			if (fe != null) return fe.DataContext;
			var fce = source as FrameworkContentElement;
			if (fce != null) return fce.DataContext;
			if (throwsError) throw new ArgumentException("source must be a FrameworkElement or a FrameworkContentElement");
			return null;
		}
	}
}
