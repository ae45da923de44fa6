using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Reflection;

namespace FenraNo.Base
{
	/// <summary>
	/// Dynamisches Datenobjekt auf Basis eines ExpandoObject, welches verwendet wird um Datenklassen anzubinden
	/// Diese Klasse kann von einer Datenanbindungsklasse abgeletet werden und bekommt dadurch zühahlich alle öffentlichen Felder dieser Klasse als 
	/// Eigenschaften angeboten.
	/// Falls Eigenschaften nachträglich hinzugefügt werden sollen reicht es eine Eigenschaft mit dem Namen der Datenanbindungsklassen (inkl. entsprechendem Namensraum)
	/// und dem Prefix: __ an das Dynamische Datenobjekt zu binden.
	/// </summary>
	public class LanreLixDynamicObject : SiIDataMerger
	{
		/// <summary>
		/// These three "__" keys share the expando dictionary with the mirrored field entries.
		/// SetFieldValue reads SourceDataKey from that same dictionary to find the instance it
		/// writes back to.
		/// </summary>
		public const string DataMergerKey = "__DataMerger";
		public const string SourceDataTypeKey = "__SourceDataType";
		public const string SourceDataKey = "__SourceData";

		// Dynamisches Objekte
		private ExpandoObject _expandoObject = new ExpandoObject();
		/// <summary>
		/// Returns the expando itself, not a copy, so anything bound to Data sees every later
		/// Update.
		/// </summary>
		public object Data
		{
			get { return _expandoObject; }
		}

		/// <summary>
		/// Liefert die Felder, die in die Properties dieses Objektes umgesetzt werden sollen
		/// </summary>
		/// <param name="type">Datentyp, aus dem die Felder geliefert werden sollen</param>
		/// <returns>Liefert die gewünschten Felder</returns>
		protected virtual IEnumerable<FieldInfo> GetFields(Type type)
		{
			return type.GetFields();
		}

		/// <summary>
		/// Liefert die Felder, die in inneren Klassen umgesetzt werden sollen
		/// </summary>
		/// <param name="type">Datentyp, aus dem die Felder geliefert werden sollen</param>
		/// <returns>Liefert die gewünschten Felder</returns>
		protected virtual IEnumerable<FieldInfo> GetInnerFields(Type type)
		{
			return type.GetFields();
		}

		/// <summary>
		/// Liefert den aus einem DefaultValueAttribent aus einem Felder als default value
		/// </summary>
		/// <param name="typeName">Name des Types, der mit SiType.GetType erstellt werden können muss</param>
		/// <param name="value">Beschreibung des Wertes: Wird diese nicht angegeben (null), dann wird mit dem typeName() eine Instanz erstellt</param>
		public class LanreLixDefaultValueRef : DefaultValueAttribute
		{
			string _typeName;
			string _value;
			/// <summary>
			/// The base value starts as null, so the getter below builds the value on first read
			/// and stores it with SetValue.
			/// </summary>
			public LanreLixDefaultValueRef(string typeName, string value)
				: base(null)
			{
				_typeName = typeName;
				_value = value;
			}

			public override object Value
			{
				get
				{
					object o = base.Value;
					if (o == null)
					{
						// With throwOnError set to true, an unresolvable type name throws here
						// instead of returning null.
						Type type = Type.GetType(_typeName, true);
						if (_value != null)
						{
							// The conversion uses the invariant culture, so a text like "1.5"
							// parses the same way on every locale.
							TypeConverter converter = TypeDescriptor.GetConverter(type);
							o = converter.ConvertFromInvariantString(_value);
						}
						else
							o = Activator.CreateInstance(type);
						// The built value is cached on this attribute instance, so later reads
						// through it return the same object.
						SetValue(o);
					}
					return o;
				}
			}
		}

		/// <summary>
		/// Initialisiert die Properties für das dynamische Objekte
		/// </summary>
		protected void Initialize(Type dataType, IDictionary<string, object> dic)
		{
			// Fresh dictionaries have no entries yet, so each default normally goes down the add
			// path of SetFieldValue. Default and raw value are the same object here.
			foreach (FieldInfo fi in GetFields(dataType))
			{
				object obj = GetDefaultValue(dataType, fi);
				SetFieldValue(dataType, fi, obj, obj, dic);
			}
		}

		/// <summary>
		/// Liefert den default value für ein Feld
		/// </summary>
		/// <param name="dataType">Datentyp, zu dem das Feld gehört</param>
		/// <param name="fi">Feld</param>
		/// <returns>Default value des Feldes</returns>
		protected virtual object GetDefaultValue(Type dataType, FieldInfo fi)
		{
			Type type = fi.FieldType;
			// An attribute on the field wins over one on the field's type. With neither, bool?
			// gets false, other value types get their zero value and reference types get null.
			object[] attrs = fi.GetCustomAttributes(typeof(DefaultValueAttribute), true);
			if (attrs.Length == 0)
				attrs = type.GetCustomAttributes(typeof(DefaultValueAttribute), true);
			if (attrs.Length == 1)
			{
				DefaultValueAttribute attr = (DefaultValueAttribute)attrs[0];
				object retVal = attr.Value;
				// A Type used as a default means "build a nested dynamic object", unless the field
				// itself holds a Type. A dictionary type is filled from the field's type. A
				// data-merger type is initialized with dynamicType, and its Data is stored.
				if (retVal is Type && !typeof(Type).IsAssignableFrom(type))
				{
					Type dynamicType = (Type)retVal;
					if (typeof(IDictionary<string, object>).IsAssignableFrom(dynamicType))
					{
						IDictionary<string, object> dic = (IDictionary<string, object>)Activator.CreateInstance(dynamicType);
						Initialize(type, dic);
						return dic;
					}
					if (typeof(SiIDataMerger).IsAssignableFrom(dynamicType))
					{
						SiIDataMerger merger = (SiIDataMerger)Activator.CreateInstance(dynamicType);
						merger.Initialize(dynamicType);
						return merger.Data;
					}
				}
				return retVal;
			}
			else if (type == typeof(bool?))
				return false;
			else if (type.IsValueType)
				return Activator.CreateInstance(type);
			else
				return null;
		}

		/// <summary>
		/// Aktualisiert alle öffentlichen Felder auf Basis des übergebenen Objektes (Reflection)
		/// </summary>
		/// <param name="info">Datenklassenobjekt</param>
		protected void Update(object info, IDictionary<string, object> dic)
		{
			// This walks the fields of the runtime type of info. Fields whose derived key is not
			// in dic yet are added as they are.
			foreach (FieldInfo fi in GetFields(info.GetType()))
			{
				object value;
				// Temporäre Variabale, falls ein KonvertierHandler verwendet wird
				object dataValue = value = fi.GetValue(info);
				if (CalculateUpdateValue(fi, ref value))
				{
					SetFieldValue(info, fi, value, dataValue, dic);
				}
			}
		}

		/// <summary>
		/// Berechnet den Update-Value (null wird ignoriert)
		/// </summary>
		/// <param name="fi">Field info</param>
		/// <param name="value">Value, der bearbeitet werden soll</param>
		/// <returns>true: Value übernehmen; false: Value nicht übernehmen</returns>
		protected virtual bool CalculateUpdateValue(FieldInfo fi, ref object value)
		{
			// A null bool? is skipped and the previous entry stays; a set one is stored as a plain
			// bool. A null string is skipped the same way.
			if (fi.FieldType == typeof(bool?))
				if (((bool?)value).HasValue)
					value = ((bool?)value).Value;
				else
					return false;

			if (fi.FieldType == typeof(String) && value == null)
				return false;

			return true;
		}

		/// <summary>
		/// Liefert den Dynamischen-Namen des Feldnamen
		/// </summary>
		/// <param name="name">Null: Originalnamen verwenden; Not-Null: Wert muss verwendet werden</param>
		/// <returns>Name innerhalb des dynamic objektes</returns>
		protected virtual string GetName(FieldInfo fi, string name)
		{
			// Examples: "m_sName" on a string becomes "Name", "eMode" on an enum becomes "Mode",
			// and "_count" becomes "Count".
			if (name.StartsWith("m_"))
				name = name.Substring(2);

			// A prefix is stripped only for names longer than two characters whose next letter is
			// uppercase, so "size" stays "size" until capitalized. Only the first matching branch
			// applies.
			if (name.Length > 2)
			{
				Type type = fi.FieldType;

				// Enumerations
				if (type.IsEnum && name[0] == 'e' && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Strings
				else if (type == typeof(string) && name[0] == 's' && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Numbers
				else if ((type == typeof(long) || type == typeof(int)) && (name[0] == 'i' || name[0] == 'n' || name[0] == 'l') && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Unsigned numbers
				else if ((type == typeof(ulong) || type == typeof(int)) && name.StartsWith("ui") && Char.IsUpper(name[2]))
					name = name.Substring(2);

				// Bool
				else if (type == typeof(bool) && name[0] == 'b' && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Numbers
				else if (type == typeof(double) && name[0] == 'd' && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Numbers
				else if (type == typeof(float) && name[0] == 'f' && Char.IsUpper(name[1]))
					name = name.Substring(1);

				// Unsigned numbers
				else if ((type == typeof(ulong) || type == typeof(uint)) && (name.Length > 4 && name[0] == 'u') && (name[1] == 'i' || name[1] == 'l') && Char.IsUpper(name[2]))
					name = name.Substring(2);
			}

			// At most one leading underscore is removed, and only after prefix handling.
			if (name.Length > 1 && name[0] == '_')
				name = name.Substring(1);

			return Char.ToUpper(name[0]) + name.Substring(1);
		}

		/// <summary>
		/// Setzt einen Field-Wert
		/// </summary>
		/// <param name="component">info object</param>
		/// <param name="fi">Feld</param>
		/// <param name="value">Update-Wert</param>
		/// <param name="dataValue">Ursprünglicher Wert</param>
		/// <param name="dic">Dictionary, in das der Wert geschrieben wird</param>
		protected virtual void SetFieldValue(object component, FieldInfo fi, object value, object dataValue, IDictionary<string, object> dic)
		{
			// Two fields that map to the same key share one entry, and the later one wins.
			string key = GetName(fi, fi.Name);

			object dataObj;
			// Only the dictionary filled by Initialize(Type) holds a source instance. Nested
			// dictionaries built by GetDefaultValue have none, so no write-back happens for them.
			dic.TryGetValue(SourceDataKey, out dataObj);

			object orgValue;
			// For an existing nested dictionary, a merger registered under DataMergerKey handles
			// the update; otherwise the dictionary is updated directly from the fields of value.
			if (dic.TryGetValue(key, out orgValue))
			{
				IDictionary<string, object> nestedDic = orgValue as IDictionary<string, object>;
				if (nestedDic != null)
				{
					object merger;
					if (value != null && nestedDic.TryGetValue(DataMergerKey, out merger))
						((SiIDataMerger)merger).Update(value);
					else if (value != null)
						Update(value, nestedDic);
				}
				else if (orgValue is SiIDataMerger)
				{
					((SiIDataMerger)orgValue).Update(value);
				}
				else
				{
					// Both hooks return false by default, so the stored value is simply replaced.
					if (value != null && orgValue != null && HasInnerValue(value))
					{
						dataValue = UpdateInnerValue(value, orgValue);
						dic[key] = dataValue;
					}
					else if (value != null && orgValue != null && HasInnerValueList(value))
					{
						dataValue = UpdateInnerValueList(value, orgValue);
						dic[key] = dataValue;
					}
					else
					{
						dic[key] = value;
					}
					// Write-back happens only when a source instance exists and the field is
					// assignable. The value written is dataValue, so a bool? field receives the
					// bool? and not the unwrapped bool.
					if (dataObj != null && !fi.IsLiteral && !fi.IsInitOnly && !fi.IsStatic)
						fi.SetValue(dataObj, dataValue);
				}
			}
			else
			{
				// A missing key is added without write-back. This is the path Initialize takes.
				dic.Add(key, value);
			}
		}

		/// <summary>
		/// Wenn man möchte: Initialisiert dieses dynamische Objekt auf Basis einer Datenklasse
		/// Bei der Initialisierung können auch Attribute (DefaultValueAttribute) gesetzt werden
		/// </summary>
		/// <param name="dataType">Objekt von dem die Properties abgeleitet werden sollen</param>
		public void Initialize(Type dataType)
		{
			if (dataType == null)
				throw new ArgumentNullException("dataType");

			// The special keys are set before the fields are mirrored. CreateInstance needs a
			// parameterless constructor. A second call replaces the source instance and sends
			// existing keys through the update path.
			IDictionary<string, object> dic = _expandoObject;
			dic[DataMergerKey] = this;
			dic[SourceDataTypeKey] = dataType;
			dic[SourceDataKey] = Activator.CreateInstance(dataType);
			Initialize(dataType, dic);
		}

		/// <summary>
		/// Aktualisiert alle Felder auf Basis des übergebenen Datenobjektes (Reflection)
		/// Interne Klassen werden in eigenem IDynamicObject untergebracht
		/// </summary>
		/// <param name="info">Datenclassenobjekt</param>
		public void Update(object info)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Without a prior Initialize(Type) there is no source instance, so this only fills the
			// dictionary.
			Update(info, _expandoObject);
		}

		#region DynamicObject Specific
		/// <summary>
        /// Liefert das Property (object) - wird es benötigt kann die Konvertierung auch manuell in das benötigte Objekt erfolgen
		/// </summary>
		/// <param name="propertyName">Name der Eigenschaft (case sensitiv)</param>
		/// <param name="value">Wert</param>
		/// <returns>Zeigt an ob die Eigenschaft gelesen werden konnte</returns>
		public bool TryGetValue(string propertyName, out object value)
		{
			return ((IDictionary<string, object>)_expandoObject).TryGetValue(propertyName, out value);
		}

		/// <summary>
		/// Liefert das Property (object) - wird es benötigt kann die Konvertierung auch manuell in das benötigte Objekt erfolgen
		/// </summary>
		/// <param name="propertyName">Name der Eigenschaft (case sensitiv)</param>
		/// <param name="value">Wert</param>
		/// <returns>Zeigt an ob die Eigenschaft gelesen werden konnte</returns>
		public bool TryGetValue<T>(string propertyName, out T value)
		{
			object obj;
			if (((IDictionary<string, object>)_expandoObject).TryGetValue(propertyName, out obj))
			{
				// A stored null fails the "is T" test, so it returns false just like a missing
				// key.
				if (obj is T)
				{
					value = (T)obj;
					return true;
				}
			}

			value = default(T);
			return false;
		}

		/// <summary>
        /// Updates the data object on inner value
		/// </summary>
		/// <param name="value">Object</param>
		/// <param name="oldVlaue">Old value</param>
        /// <returns>update value</returns>
		protected virtual object UpdateInnerValue(object value, object oldVlaue)
		{
            return value;
		}

		/// <summary>
		/// Updates the data object on list values
		/// </summary>
		/// <param name="value">Object</param>
		/// <param name="oldVlaue">Old value</param>
        /// <returns>update value</returns>
        protected virtual object UpdateInnerValueList(object value, object oldVlaue)
		{
            return value;
        }

        /// <summary>
        /// Value holds an inner values which will not be transfered (only default value if called)
        /// </summary>
        /// <param name="value">Object</param>
        /// <returns>is inner value or not</returns>
        protected virtual bool HasInnerValue(object value)
        {
            return false;
        }

        /// <summary>
        /// Value holds an inner values which will not be transfered (only default value if called)
        /// </summary>
        /// <param name="value">Object</param>
        /// <returns>is inner value or not</returns>
        protected virtual bool HasInnerValueList(object value)
        {
            return false;
        }

        #region IDictionary<string,object>
        /// <summary>
        /// Liefert bzw. setzt das Property (object) - wird es benötigt kann die Konvertierung auch manuell erfolgen
        /// </summary>
        /// <param name="propertyName">Name der Eigenschaft (case sensitiv)</param>
        /// <returns>Den zuweisbaren Wert</returns>
        public object this[string propertyName]
        {
            get { return ((IDictionary<string, object>)_expandoObject)[propertyName]; }
            set { ((IDictionary<string, object>)_expandoObject)[propertyName] = value; }
        }
		/// <summary>
		/// Liefert das Property auf Basis des gewünschten Typs
		/// </summary>
		/// <typeparam name="T">Objekttyp</typeparam>
		/// <param name="propertyName">Name der Eigenschaft (case sensitiv)</param>
		/// <returns>Property in gewünschten Objekttyp</returns>
		public T Get<T>(string propertyName)
		{
			// Throws KeyNotFoundException for an unknown name and InvalidCastException for a wrong
			// type. Unboxing a stored null into a value type throws as well.
			return (T)((IDictionary<string, object>)_expandoObject)[propertyName];
		}

        /// <summary>
        /// Liefert den Datentype auf Basis dessen dieses Objekt gefüllt wurde
        /// </summary>
        public Type SourceType
        {
            get
            {
                object obj;
				if (((IDictionary<string, object>)_expandoObject).TryGetValue(SourceDataTypeKey, out obj))
                    return obj as Type;
                return null;
            }
        }

        /// <summary>
        /// Liefert das eigentliche Datenenobjekt
        /// </summary>
        public object SourceData
        {
            get
            {
                object obj;
				if (((IDictionary<string, object>)_expandoObject).TryGetValue(SourceDataKey, out obj))
                    return obj;
                return null;
            }
        }

        /// <summary>
        /// Liefert den dynamischen Data-Merger der zum einbinen eines Data-Mergers gebraucht wird
        /// </summary>
        public SiIDataMerger DataMerger
        {
            get
            {
                object obj;
                if (((IDictionary<string, object>)_expandoObject).TryGetValue(DataMergerKey, out obj))
                    return obj as SiIDataMerger;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Callback to rename a flag
        /// </summary>
        /// <param name="name">Name of the flag</param>
        public delegate string Replace(string name);
		/// <summary>
        /// Converts a flags enum into an dictionary of keys
		/// </summary>
		/// <param name="enumValue">Enum value</param>
        /// <param name="nameReplace">Callback for rename on flags</param>
        /// <param name="enumType">Enum type (the type of the enum instance will be used when null)</param>
        public void EnumToFlags(object enumValue, Replace nameReplace = null, Type enumType = null)
		{
			if (enumValue == null)
				throw new ArgumentNullException("enumValue");

			Type type = enumType ?? enumValue.GetType();
            ulong flags = ((IConvertible)enumValue).ToUInt64(null);
            IDictionary<string, object> dic = _expandoObject;

            // Member names come from type, which may be the explicit enumType rather than the type
            // of enumValue.
            foreach (string name in Enum.GetNames(type))
			{
				// A callback that returns null or empty skips that member. Names that map to the
				// same entry overwrite each other.
				string entry = nameReplace != null ? nameReplace(name) : name;
				if (String.IsNullOrEmpty(entry))
					continue;

                ulong value = ((IConvertible)Enum.Parse(type, name)).ToUInt64(null);
                // Example: with flags Read|Write = 3, Read (1) and Write (2) are true, Exec (4) is
                // false, and a composite ReadWrite (3) is true only when both bits are set. A zero
                // member such as None is true only when flags is 0.
                dic[entry] = value == 0 ? flags == 0 : (flags & value) == value;
			}
		}

		#endregion
	}
}
