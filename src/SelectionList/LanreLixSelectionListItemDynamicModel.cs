/*
 * Keeps a selection list item's data in a SiIDataMerger and exposes that data as a string-keyed
 * dictionary. The merger is a LanreLixDynamicObject unless one is passed in. Initialize binds the
 * model to one data type, once. Update merges new info into the data and then reads the selection
 * flag from it.
 */
using System;
using System.Collections.Generic;
using FenraNo.Base;
using FenraNo.Diagnostics;

namespace FenraNo.SelectionList
{
    public class LanreLixSelectionListItemDynamicModel : LanreLixSelectionListItemModel
    {
        private SiIDataMerger _dynamicObject = null;
        private Type _initType = null;

        public System.Type InitType
        {
            get { return _initType; }
        }

        public SiIDataMerger DynamicObject
        {
            get
            {
                // Created on first access when the constructor received no merger, or received
                // null.
                if (_dynamicObject == null)
                    _dynamicObject = new LanreLixDynamicObject();
                return _dynamicObject;
            }
        }

        #region Constructors
        public LanreLixSelectionListItemDynamicModel()
        {
            
        }

        public LanreLixSelectionListItemDynamicModel(SiIDataMerger dynamicObject)
        {
            _dynamicObject = dynamicObject;
        }

        public LanreLixSelectionListItemDynamicModel(Type infoTypeForInit)
        {
            Initialize(infoTypeForInit);
        }
        #endregion

        #region DynamicObject.Initialize
        public void Initialize(Type dataType)
        {
            if (dataType == null)
                throw new ArgumentNullException("dataType");

            // Passing the same type again only logs a warning and returns. A different type after
            // initialization throws, so a model is bound to exactly one data type.
            if (_initType == dataType)
            {
                if (LanreLixLogger.IsDevelopmentLoggingEnabled)
                    LanreLixDebugHelper.WarningWithSource(new LanreLixCallSiteInfo(), this, "Model is already initialized");
                return;
            }

            if (_initType != null)
                throw new ArgumentException("dataType <> _initType");

            // The type is recorded before InitializeOverride runs, so a later call with the same
            // type returns early even if that override threw.
            _initType = dataType;
            InitializeOverride(dataType);
        }
        #endregion

        protected virtual void InitializeOverride(Type dataType)
        {
            DynamicObject.Initialize(dataType);
        }

        #region Update
        protected internal override void Update(object info)
        {
            DynamicObject.Update(info);
            // After merging, the data must hold IsSelectedPropertyName with a bool value. A
            // missing key gives null, and unboxing null to bool throws.
            IsSelected = (bool)GetProperty(IsSelectedPropertyName);
        }
        #endregion

        #region DynamicObject.Members
        public object GetProperty(string propertyName)
        {
            // A missing key returns null instead of throwing. Data must be an IDictionary<string,
            // object>, or the cast fails.
            return ((IDictionary<string, object>)Data).ContainsKey(propertyName) 
                                   ? GetDataAsDictionary()[propertyName] 
                                   : null;
        }

        public IDictionary<string, object> GetDataAsDictionary()
        {
            return (IDictionary<string, object>)Data;
        }

        public TProperty GetProperty<TProperty>(string propertyName)
        {
            return (TProperty)GetProperty(propertyName);
        }

        public void SetProperty<TProperty>(string propertyName, TProperty newValue)
        {
            // The indexer adds the key if it is absent and overwrites it otherwise.
            GetDataAsDictionary()[propertyName] = newValue;
        }

        public object Data
        {
            get { return DynamicObject.Data; }
        }
        #endregion
    }
}
