namespace FenraNo.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    using System.Runtime;
    using FenraNo.Base;

    /// <summary>
    /// Derived <see cref="CollectionViewSource"/> that introduces typed features for 
    /// a better support handling the content
    /// </summary>
    /// <typeparam name="TCurrentType">Generic type</typeparam>
    public class LanreLixTypedCollectionViewSource<TCurrentType> : CollectionViewSource
    {
        /// <summary>
        /// constant is displayed if type of property <see cref="Source"/> is violated
        /// </summary>
        private const string TypeViolatingMessage = "The type for the Property Source is violated. Please check the type.";
        /// <summary>
        /// name of property <see cref="Source"/>
        /// </summary>
        private const string PropSource = "Source";

        /// <summary>
        /// private property behind <see cref="Source"/>
        /// </summary>
        private IEnumerable<TCurrentType> _source;

        /// <summary>
        /// strongly typed source content a.k.a. list
        /// </summary>
        public IEnumerable<TCurrentType> Source
        {
            get
            {
                return _source;
            }

            set
            {
                // The typed copy is kept because base.Source is untyped. Assigning base.Source
                // runs OnSourceChanged, which rejects any other type.
                _source = value;
                if (View != null)
                    View.CurrentChanged -= View_CurrentChanged;
                // sets the base source but only of type IEnumerable<TCurrentType>
                base.Source = value;
                if (View != null)
                    View.CurrentChanged += View_CurrentChanged;
            }
        }

        /// <summary>
        /// raised if the <see cref="ICollectionView"/> indicates to the current object
        /// has changed.
        /// </summary>
        public event EventHandler<LanreLixCurrentItemChangedEventArgs<TCurrentType>> CurrentItemChanged;

        /// <summary>
        /// private value of the last indicated item
        /// </summary>
        private TCurrentType _oldCurrentItem;
        /// <summary>
        /// private value of the last indicated position
        /// </summary>
        private int _oldCurrentPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixTypedCollectionViewSource{TCurrentType}"/> class.
        /// </summary>
        /// <param name="source">a collection instance</param>
        public LanreLixTypedCollectionViewSource(IEnumerable<TCurrentType> source = null)
        {
            Source = source;
            // -1 means no current position and is what the first CurrentItemChanged event reports
            // as the old index.
            _oldCurrentPosition = -1;

            // The handler is attached to the current view once; the Source setter moves it to
            // each new view. Without a view, CurrentItemChanged is not raised.
            if (View != null)
            {
                View.CurrentChanged -= View_CurrentChanged;
                View.CurrentChanged += View_CurrentChanged;
            }
        }

        /// <summary>
        /// raises the CurrentItemChangedEventArgs with both new and old
        /// </summary>
        /// <param name="oldItem"></param>
        /// <param name="newItem"></param>
        /// <param name="oldIndex"></param>
        /// <param name="newIndex"></param>
        private void RaiseCurrentItemChangedEvent(TCurrentType oldItem, TCurrentType newItem, int oldIndex, int newIndex)
        {
            EventHandler<LanreLixCurrentItemChangedEventArgs<TCurrentType>> handler = CurrentItemChanged;
            if (handler != null)
            {
                handler(this, new LanreLixCurrentItemChangedEventArgs<TCurrentType>(oldItem, newItem, oldIndex, newIndex));
            }
        }

        /// <summary>
        /// resets the source to <c>null</c>
        /// </summary>
        /// <remarks>
        /// analog setting property source to the <c>null</c> value,
        /// the indexer value in respect of an empty list will be cleared either.
        /// <see cref="Source"/>
        /// </remarks>
        public void ClearSource()
        {
            Source = null;
        }

        /// <summary>
        /// overridden. performs a type check of the source because of implementing
        /// typed features 
        /// </summary>
        /// <param name="oldSource">old value of property <see cref="CollectionViewSource.Source"/></param>
        /// <param name="newSource">new value of property <see cref="CollectionViewSource.Source"/></param>
        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            base.OnSourceChanged(oldSource, newSource);

            // source type check
            if(newSource != null && !(newSource is IEnumerable<TCurrentType>))
            {
                throw new ArgumentException(TypeViolatingMessage, PropSource);
            }
        }


        /// <summary>
        /// indexer items at a position of the source list
        /// </summary>
        /// <param name="index">index position</param>
        /// <returns>item at position</returns>
        public TCurrentType this[int index]
        {
            get
            {
                TCurrentType result = default(TCurrentType);

                // Count and ElementAt may enumerate the whole source on each call. An index at or
                // past the end returns default(TCurrentType); for example, with 3 items index 3
                // gives the default. A negative index passes this check, and ElementAt then throws
                // ArgumentOutOfRangeException.
                if(Source != null && Source.Count() > index)
                {
                    result = Source.ElementAt(index);
                }

                return result;
            } 
        }
        
        /// <summary>
        /// current item changed in any object implementing <see cref="ICollectionView"/>
        /// </summary>
        /// <param name="sender">the RECENT collection view object</param>
        /// <param name="e">event args showing the old current item</param>
        private void View_CurrentChanged(object sender, EventArgs e)
        {
            // cast old to be able to deselect
            if (_oldCurrentItem is SiISelectable)
                (_oldCurrentItem as SiISelectable).IsSelected = false;

            // get new current item and cast to be able to select
            TCurrentType item = View.CurrentItem is TCurrentType ? (TCurrentType)View.CurrentItem : default(TCurrentType);
            // The old item is deselected before the new one is selected, so when the same item
            // becomes current again it ends up selected.
            if (item is SiISelectable)
                (item as SiISelectable).IsSelected = true;

            // The event is raised before the stored values are updated, so its data holds the
            // previous item and position next to the new ones.
            RaiseCurrentItemChangedEvent(_oldCurrentItem, item, _oldCurrentPosition, View.CurrentPosition);
            _oldCurrentItem = item;
            _oldCurrentPosition = View.CurrentPosition;
        }
    }
}
