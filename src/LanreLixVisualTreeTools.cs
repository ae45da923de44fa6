/*
 * Extends WPF's VisualTreeHelper with searches down, up and across the visual tree, plus text
 * dumps of the tree for debugging. The downward type and name searches all go through
 * FindChildrenInternal, which walks breadth-first one level at a time. As a result, FindChild
 * returns the shallowest match and FindChildren yields the nearest matches first.
 * GetChildrenRecursive and EnumChildrenRecursive instead walk depth-first in pre-order, and the
 * upward searches follow VisualTreeHelper.GetParent until it returns null. Most enumerating
 * members are C# iterators, so their work, including some argument checks, runs only as the result
 * is enumerated.
 */
namespace FenraNo
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using System.Collections.Generic;

	/// <summary>
	/// VisualTreeHelper の機能拡張メソッドを提供するヘルパークラスです。
	/// </summary>
	public static class LanreLixVisualTreeTools
	{
		// ────────────────────────────────────────
		// ･ FindChild(DependencyObject baseVisual, Type)
		//
		// 特定の子エレメントを探します。
		// ────────────────────────────────────────
		/// <summary>
		/// 特定の子エレメントを探します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <param name="childType">検索する子エレメントの型。</param>
		/// <returns>条件に一致した子エレメントが見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static DependencyObject FindChild(DependencyObject baseVisual, Type childType)
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			if (childType == null) throw new ArgumentNullException("childType");
			// A null name means only the type has to match.
			return FindChildInternal(baseVisual, childType, null);
		}

		// ────────────────────────────────────────
		// ･ FindChild(DependencyObject baseVisual, string)
		//
		// 特定の子エレメントを探します。
		// ────────────────────────────────────────
		/// <summary>
		/// 特定の子エレメントを探します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <param name="name">検索する子エレメントの X:Name の文字列。</param>
		/// <returns>条件に一致した子エレメントが見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static DependencyObject FindChild(DependencyObject baseVisual, string name)
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			if (name == null) throw new ArgumentNullException("name");
			// A null type means any FrameworkElement whose Name equals name under
			// StringComparison.InvariantCulture matches; elements that are not FrameworkElements
			// never match by name.
			return FindChildInternal(baseVisual, null, name);
		}

		// ────────────────────────────────────────
		// ･ FindChild<T>(DependencyObject baseVisual)
		//
		// 特定の子エレメントを探します。
		// ────────────────────────────────────────
		/// <summary>
		/// 特定の子エレメントを探します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <typeparam name="T">検索する子エレメントの型。</typeparam>
		/// <returns>条件に一致した子エレメントが見つかれば、そのエレメントが返ります。見つからなかった時は nullが返ります。</returns>
		public static T FindChild<T>(DependencyObject baseVisual)
			where T : DependencyObject
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			// Only instances of T can match, so the cast holds for any hit, and a miss casts null
			// to null.
			return (T)FindChildInternal(baseVisual, typeof(T), null);
		}

		// ────────────────────────────────────────
		// ･ FindChild<T>(DependencyObject baseVisual, string)
		//
		// 特定の子エレメントを探します。
		// ────────────────────────────────────────
		/// <summary>
		/// 特定の子エレメントを探します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <param name="name">検索する子エレメントの X:Name の文字列。</param>
		/// <typeparam name="T">検索する子エレメントの型。</typeparam>
		/// <returns>条件に一致した子エレメントが見つかれば、そのエレメントが返ります。見つからなかった時は nullが返ります。</returns>
		public static T FindChild<T>(DependencyObject baseVisual, string name)
			where T : DependencyObject
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			// name may be null here, in which case only T is checked; when it is given, an element
			// must satisfy both the type and the name.
			return (T)FindChildInternal(baseVisual, typeof(T), name);
		}

		// ────────────────────────────────────────
		// ･ FindChildren(DependencyObject baseVisual, Type)
		//
		// baseVisual の配下にあるすべての子エレメントから、条件を満たすエレメントを瀬える。
		// ────────────────────────────────────────
		/// <summary>
		/// 条件を満たす子エレメントを列挙します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <param name="childType">検索する子エレメントの型。</param>
		public static IEnumerable<DependencyObject> FindChildren(DependencyObject baseVisual, Type childType)
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			if (childType == null) throw new ArgumentNullException("childType");
			// This method is not an iterator, so null arguments throw at the call, while the
			// returned sequence walks the tree lazily.
			return FindChildrenInternal(new[] { baseVisual }, childType, null);
		}

		// ────────────────────────────────────────
		// ･ FindChildren<T>(DependencyObject baseVisual)
		//
		// baseVisual の配下にあるすべての子エレメントから、条件を満たすエレメントを瀬える。
		// ────────────────────────────────────────
		/// <summary>
		/// 条件を満たす子エレメントを列挙します。
		/// </summary>
		/// <param name="baseVisual">ビジュアルツリーの検索開始位置となるエレメント。</param>
		/// <typeparam name="T">検索する子エレメントの型。</typeparam>
		public static IEnumerable<T> FindChildren<T>(DependencyObject baseVisual)
			where T : DependencyObject
		{
			// Because this method is an iterator, the check runs on the first MoveNext rather than
			// when FindChildren<T> is called.
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			foreach (var child in FindChildrenInternal(new[] { baseVisual },typeof(T), null))
			{
				yield return (T)child;
			}
		}

		// ────────────────────────────────────────
		// ･ FindChildInternal()
		// ────────────────────────────────────────
		// childType には型、name には名前で検索条件を指定する。
		// 複数の条件を同時に指定してもいいし、片方だけ指定してもいい。
		// 両方とも null を指定した場合は、最初に見つかった子エレメントが返る。
		static DependencyObject FindChildInternal(DependencyObject parent, Type childType, string name)
		{
			// Only the first item is pulled, and the lazy walk stops there, so deeper levels are
			// never visited once a shallower match exists. For example, if both a direct child and
			// a grandchild match, the direct child is returned.
			var children = FindChildrenInternal(new[] { parent }, childType, name).GetEnumerator();
			if (children.MoveNext()) return children.Current; else return null;
		}

		// ────────────────────────────────────────
		// ･ internal static FindChildrenInternal()
		// ────────────────────────────────────────
		// childType には型、name には名前で検索条件を指定する。
		// 複数の条件を同時に指定してもいいし、片方だけ指定してもいい。
		// 両方とも null を指定した場合は、見つかった子エレメント全てが返る。
		internal static IEnumerable<DependencyObject> FindChildrenInternal(IEnumerable<DependencyObject> parents, Type childType, string name)
		{
			// list gathers every child on this level, matching or not, to serve as the parents of
			// the next level.
			var list = new List<DependencyObject>();
			foreach (var child in GetChildren(parents))
			{
				if (child != null)
				{
					// Each given condition must hold. The type test accepts derived types, and the
					// name test compares FrameworkElement.Name with
					// StringComparison.InvariantCulture.
					if ((childType == null || childType.IsInstanceOfType(child))
					 && (name == null || (child is FrameworkElement && name.Equals(((FrameworkElement)child).Name, StringComparison.InvariantCulture))))
						yield return child;
				}
				// Children that do not match are kept as well, because a match may lie beneath
				// them.
				list.Add(child);
			}
			// Recursing over the whole next level gives breadth-first order. For a root with
			// children A and B, where A has a child C, the order is A, B, C. The recursion ends at
			// a level with no children.
			if (list.Count != 0) foreach (var ch in FindChildrenInternal(list, childType, name)) yield return ch;
		}

		// ────────────────────────────────────────
		// ･ GetChildren
		// ────────────────────────────────────────
		/// <summary>
		/// parents 配下にある子エレメントを列挙します。
		/// </summary>
		public static IEnumerable<DependencyObject> GetChildren(IEnumerable<DependencyObject> parents)
		{
			// As in any iterator, this check and the walk run only when enumeration starts.
			if (parents == null) throw new ArgumentNullException("parents");
			foreach (var parent in parents)
			{
				// Children of each parent are yielded in index order, one parent after another,
				// without descending further.
				for (int n = VisualTreeHelper.GetChildrenCount(parent), i = 0; i < n; i++)
				{
					yield return VisualTreeHelper.GetChild(parent, i);
				}
			}
		}

		// ────────────────────────────────────────
		// ･ GetChildrenRecursive
		// ────────────────────────────────────────
		/// <summary>
		/// parents 配下にある子孫エレメントを列挙します。
		/// </summary>
		public static IEnumerable<DependencyObject> GetChildrenRecursive(DependencyObject parent)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			// The public method is split from its iterator so that a null parent throws at the
			// call instead of at the first MoveNext.
			return GetChildrenRecursiveInternal(parent);
		}
		static IEnumerable<DependencyObject> GetChildrenRecursiveInternal(DependencyObject parent)
		{
			if (parent != null)
			{
				for (int n = VisualTreeHelper.GetChildrenCount(parent), i = 0; i < n; i++)
				{
					var child = VisualTreeHelper.GetChild(parent, i);
					if (child != null)
					{
						// Each child is yielded before its subtree, which gives depth-first
						// pre-order. For a root with A (which has child C) and B, the order is A,
						// C, B.
						yield return child;
						foreach (var ch in GetChildrenRecursiveInternal(child)) yield return ch;
					}
				}
			}
		}

		// ────────────────────────────────────────
		// ･ EnumChildrenRecursive
		// ────────────────────────────────────────
		/// <summary>
		/// parent の子孫のエレメントに対して反復処理を行います。
		/// </summary>
		/// <param name="parent">開始親エレメント。</param>
		/// <returns>反復処理を行ったエレメントの数。</returns>
		public static int EnumChildrenRecursive(DependencyObject parent)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			// With no handler, each descendant is only counted, so this returns the number of
			// descendants below parent, not counting parent itself.
			return EnumChildrenRecursiveInternal<object>(parent, parent, null, null);
		}

		// ────────────────────────────────────────
		// ･ EnumChildrenRecursive
		// ────────────────────────────────────────
		/// <summary>
		/// parent の子孫のエレメントに対して反復処理を行います。
		/// </summary>
		/// <typeparam name="TParam">反復デリゲートのユーザーパラメーターの型。</typeparam>
		/// <param name="parent">開始親エレメント。</param>
		/// <param name="enumHandler">反復処理を行う LanreLixEnumElementHandler</param>
		/// <param name="parameter">LanreLixEnumElementHandler に渡すユーザーパラメーター。</param>
		/// <returns>反復処理を行ったエレメントの数。</returns>
		public static int EnumChildrenRecursive<TParam>(DependencyObject parent, LanreLixEnumElementHandler<TParam> enumHandler, TParam parameter)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			// parent is passed twice: once as the fixed root handed to every handler call, and
			// once as the node where the walk starts.
			return EnumChildrenRecursiveInternal<TParam>(parent, parent, enumHandler, parameter);
		}

		// ・EnumChildrenRecursiveInternal
		static int EnumChildrenRecursiveInternal<TParam>(DependencyObject parent, DependencyObject subParent, LanreLixEnumElementHandler<TParam> enumHandler, TParam parameter)
		{
			int ret = 0;
			if (subParent != null)
			{
				for (int n = VisualTreeHelper.GetChildrenCount(subParent), i = 0; i < n; i ++)
				{
					var child = VisualTreeHelper.GetChild(subParent, i);
					if (child != null)
					{
						// noRecursive is reset for each child. If a handler sets it, that child's
						// descendants are skipped, but the child itself is still counted. Example:
						// a root with children A and B, where A has three children, returns 5; if
						// the handler sets noRecursive for A, it returns 2.
						bool noRecursive = false;
						if (enumHandler != null) enumHandler(parent, child, parameter, ref noRecursive);
						ret ++;
						if (! noRecursive)
						{
							ret += EnumChildrenRecursiveInternal(parent, child, enumHandler, parameter);
						}
					}
				}
			}
			return ret;
		}

		// ────────────────────────────────────────
		// ･ GetChildren
		// ────────────────────────────────────────
		/// <summary>
		/// parent に直のエレメントを返します。
		/// </summary>
		public static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
		{
			// A null noThisElement excludes nothing. Because the callee is an iterator, the null
			// check on parent runs only when the result is enumerated.
			return GetChildren(parent, null);
		}
		internal static IEnumerable<DependencyObject> GetChildren(DependencyObject parent, DependencyObject noThisElement)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			for (int n = VisualTreeHelper.GetChildrenCount(parent), i = 0; i < n; i++)
			{
				var obj = VisualTreeHelper.GetChild(parent, i);
				// The exclusion is by reference. LanreLixWpfTools.FindName passes the child it has
				// just climbed up from, so that subtree is not searched again.
				if (noThisElement != obj) yield return obj;
			}
		}

		// ────────────────────────────────────────
		// ･ IsChildOf
		// ────────────────────────────────────────
		public static bool IsChildOf(DependencyObject parent, DependencyObject child)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			if (child == null) throw new ArgumentNullException("child");
			// An element does not count as its own child, so equal arguments return false even
			// though the loop below would match at once.
			if (child == parent) return false;
			// The walk climbs from child through all of its ancestors, so any ancestor counts, not
			// only the direct parent.
			for (; child != null; child = VisualTreeHelper.GetParent(child))
			{
				if (child == parent) return true;
			}
			return false;
		}

		// ────────────────────────────────────────
		// ･ FindParent<T>
		// ────────────────────────────────────────
		/// <summary>
		/// child の親ビジュアルツリーから条件に一致する親を見つけます。
		/// </summary>
		/// <typeparam name="T">見つけたい親エレメントの型。</typeparam>
		/// <param name="child">基準となる子エレメント。</param>
		/// <param name="includeChild">条件に child を含めるか。</param>
		/// <returns>条件に一致した親が見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static T FindParent<T>(DependencyObject child, bool includeChild = false)
			where T : DependencyObject
		{
			return (T)FindParent(child, typeof(T), includeChild);
		}

		// ────────────────────────────────────────
		// ･ FindParent
		// ────────────────────────────────────────
		/// <summary>
		/// child の親ビジュアルツリーから条件に一致する親を見つけます。
		/// </summary>
		/// <param name="child">基準となる子エレメント。</param>
		/// <param name="type">見つけたい親エレメントの型。</param>
		/// <param name="includeChild">条件に child を含めるか。</param>
		/// <returns>条件に一致した親が見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static DependencyObject FindParent(DependencyObject child, Type type, bool includeChild = false)
		{
			if (child == null) throw new ArgumentNullException("child");
			// Unless includeChild is set, the walk starts at the parent, so only proper ancestors
			// are tested.
			if (! includeChild) child = VisualTreeHelper.GetParent(child);
			for (; child != null; child = VisualTreeHelper.GetParent(child))
			{
				// The walk goes upward, so the nearest ancestor of the type is returned.
				if (type.IsInstanceOfType(child)) return child;
			}
			return null;
		}

		// ────────────────────────────────────────
		// ･ FindParent<T>
		// ────────────────────────────────────────
		/// <summary>
		/// child の親ビジュアルツリーから条件に一致する親を見つけます。
		/// </summary>
		/// <typeparam name="T">見つけたい親エレメントの型。</typeparam>
		/// <param name="child">基準となる子エレメント。</param>
		/// <param name="name">見つけたい親エレメントの X:Name</param>
		/// <param name="includeChild">条件に child を含めるか。</param>
		/// <returns>条件に一致した親が見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static T FindParent<T>(DependencyObject child, string name, bool includeChild = false)
			where T : DependencyObject
		{
			return (T)FindParent(child, typeof(T), name, includeChild);
		}

		// ────────────────────────────────────────
		// ･ FindParent
		// ────────────────────────────────────────
		/// <summary>
		/// child の親ビジュアルツリーから条件に一致する親を見つけます。
		/// </summary>
		/// <param name="child">基準となる子エレメント。</param>
		/// <param name="type">見つけたい親エレメントの型。</param>
		/// <param name="name">見つけたい親エレメントの X:Name</param>
		/// <param name="includeChild">条件に child を含めるか。</param>
		/// <returns>条件に一致した親が見つかれば、そのエレメントが返ります。見つからなかった時は null が返ります。</returns>
		public static DependencyObject FindParent(DependencyObject child, Type type, string name, bool includeChild = false)
		{
			if (child == null) throw new ArgumentNullException("child");
			if (! includeChild) child = VisualTreeHelper.GetParent(child);
			for (; child != null; child = VisualTreeHelper.GetParent(child))
			{
				// An ancestor of the right type but with another name is passed over, and the
				// search goes on upward.
				if (type.IsInstanceOfType(child))
				{
					if (name == null) return child;
					// The name comes from LanreLixWpfTools.GetName, which falls back to the type name
					// when the element has no name.
					var n = LanreLixWpfTools.GetName(child);
					if (n == name) return child;
				}
			}
			return null;
		}

		// ────────────────────────────────────────
		// ･ GetCenterPoint
		// ────────────────────────────────────────
		/// <summary>
		/// UIElement の中央ポイントを返します。
		/// </summary>
		public static Point GetCenterPoint(UIElement uie)
		{
			// RenderSize is set by layout, so before arrange this gives (0,0). A 200×100 element
			// gives (100,50), in its own coordinate space.
			var s = uie.RenderSize;
			return new Point(s.Width / 2.0, s.Height / 2.0);
		}

		// ────────────────────────────────────────
		// ･ VisualTreeToString
		// ────────────────────────────────────────
		public static string VisualTreeToString(DependencyObject root)
		{
			if (root == null) return "VisualTreeToString(): root in <NULL>";
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			// Starting at level 0 leaves the root line unindented.
			VisualTreeToString(s, root, 0);
			return s.ToString();
		}
		static void VisualTreeToString(System.Text.StringBuilder sb, DependencyObject vis, int level)
		{
			VisualToString(sb, vis, level);
			// Pre-order: each node's line comes before its children, which are indented two spaces
			// per level below it.
			for (int i = 0, n = VisualTreeHelper.GetChildrenCount(vis); i < n; i++)
			{
				VisualTreeToString(sb, VisualTreeHelper.GetChild(vis, i), level + 1);
			}
		}

		// ────────────────────────────────────────
		// ･ VisualPathToString
		// ────────────────────────────────────────
		public static string VisualPathToString(DependencyObject root)
		{
			if (root == null) return "VisualPathToString(): root in <NULL>";
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			int level = 0;
			VisualPathToString(s, root, ref level);
			return s.ToString();
		}
		static void VisualPathToString(System.Text.StringBuilder sb, DependencyObject vis, ref int level)
		{
			if (vis == null) return;
			// Recursing into the parent first puts the topmost ancestor at the top of the output,
			// so lines run from the root down to vis. The level, shared by ref, grows by one after
			// each line, so every line sits two spaces deeper than the one before.
			VisualPathToString(sb, VisualTreeHelper.GetParent(vis), ref level);
			VisualToString(sb, vis, level);
			level ++;
		}

		// ────────────────────────────────────────
		// ･ VisualToString
		// ────────────────────────────────────────
		public static string VisualToString(DependencyObject root)
		{
			if (root == null) return "VisualPathToString(): root in <NULL>";
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			// A level of -1 suppresses both the indentation and the trailing newline, which yields
			// a single line.
			VisualToString(s, root, -1);
			return s.ToString();
		}
		static void VisualToString(System.Text.StringBuilder sb, DependencyObject vis, int level)
		{
			if (level >= 0) sb.Append(new string(' ', level * 2));
			sb.Append("-- ");
			sb.Append(vis.GetType().FullName);
			var fe = vis as FrameworkElement;
			// Only FrameworkElements get their Name in quotes; an unnamed element shows empty
			// quotes, and other elements show just the type name.
			if (fe != null)
			{
				sb.Append(" '");
				sb.Append(fe.Name);
				sb.Append('\'');
			}
			if (level >= 0) sb.AppendLine();
		}

		// ────────────────────────────────────────
		// ･ FindVisualsInFrontOf
		// ────────────────────────────────────────
		public static IEnumerable<DependencyObject> FindVisualsInFrontOf(DependencyObject baseVisual, Type filterType)
		{
			if (baseVisual == null) throw new ArgumentNullException("baseVisual");
			if (filterType == null) throw new ArgumentNullException("filterType");
			// The first call passes null as the element to skip past, so every child of
			// baseVisual, and every descendant, is considered.
			return FindVisualsInFrontOfInternal(baseVisual, null, filterType);
		}
		static IEnumerable<DependencyObject> FindVisualsInFrontOfInternal(DependencyObject parent, DependencyObject thisBeforNot, Type filterType)
		{
			if (parent != null)
			{
				// ret becomes true only after the loop passes thisBeforNot, so only later
				// siblings, which WPF draws over earlier ones, and their descendants are yielded.
				bool ret = thisBeforNot == null;
				for (int i = 0, n = VisualTreeHelper.GetChildrenCount(parent); i < n; i++)
				{
					var v = VisualTreeHelper.GetChild(parent, i);
					if (v == null) continue;
					if (ret)
					{
						// A sibling is tested itself here; then FindChildrenInternal yields its
						// matching descendants breadth-first.
						if (filterType == null || filterType.IsAssignableFrom(v.GetType())) yield return v;
						foreach (var vis in FindChildrenInternal(new[] { v }, filterType, null)) yield return vis;
					}
					if (v == thisBeforNot) ret = true;
				}
				// The same scan is repeated one level up, with parent as the element to skip past,
				// climbing until GetParent returns null, so matches come out nearest level first.
				foreach (var v in FindVisualsInFrontOfInternal(VisualTreeHelper.GetParent(parent), parent, filterType))
					yield return v;
			}
		}

		// ────────────────────────────────────────
		// ･ GetRootVisual
		// ────────────────────────────────────────
		/// <summary>
		/// 引数の child の配下の最外枠のビジュアルを取得します。
		/// </summary>
		public static Visual GetRootVisual(this DependencyObject child)
		{
			if (child == null) throw new ArgumentNullException("child");
			var ps = PresentationSource.FromDependencyObject(child);
			// Null is returned when no PresentationSource is found for child.
			return ps != null ? ps.RootVisual : null;
		}

		// ────────────────────────────────────────
		// ･ GetVisualOf
		// ────────────────────────────────────────
		public static DependencyObject GetVisualOf(this object obj)
		{
			// Visual and Visual3D objects are returned as they are.
			if (obj is Visual) return (Visual)obj;
			if (obj is Visual3D) return (Visual3D)obj;
			// FrameworkContentElement derives from ContentElement, so it must be tested first; its
			// logical Parent is used, and null results if that parent is not a Visual.
			var fec = obj as FrameworkContentElement;
			if (fec != null) return fec.Parent as Visual;
			var ce = obj as ContentElement;
			// Other content elements go through ContentOperations.GetParent, and any other object
			// gives null.
			if (ce != null) return System.Windows.ContentOperations.GetParent(ce) as Visual;
			return null;
		}
	}
}
