/*
 * Builds a text dump of an object's public fields and properties by reflection, recursing into
 * nested objects and enumerable members. In source-code mode it instead emits C#-like statements
 * that assign each value to a "my_"-prefixed variable. ToString and both static MemberToString
 * overloads feed the same MemberToStringInternal, each passing a header from GenerateObjectHeader
 * and, in source-code mode, a closing POST(...) line. MemberToStringInternal sorts members into
 * scalar lines, registered nested objects and lists; lists go through ListToString, which recurses
 * per item. All callers share two static settings: the type registry in _additionalParseTypes,
 * which decides which member types are expanded or given to a custom parser, and the ignore
 * string, whose values are skipped.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace FenraNo.Diagnostics
{
    /// <summary>
    /// http://stackoverflow.com/questions/906277/how-do-i-iterate-over-each-property-in-an-object-in-c-sharp
    /// Generic method  for pretty printing any public instance Property or public instance Field and their values.
    /// </summary>
    public class LanreLixMessageMemberFormat
    {
        /// <summary>
        /// Object dumped by ToString; it must not be null there, because its type name is read
        /// before anything is written.
        /// </summary>
        private object _obj;
        /// <summary>
        /// Text written after each scalar value line; it is passed down as the value suffix of
        /// every nested level.
        /// </summary>
        private string _join;
        private bool _sourceCodeMode;
        private bool _verboseMode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj"></param>
        public LanreLixMessageMemberFormat(object obj, bool sourceCodeMode = false, bool verboseMode = false)
        {
            _obj = obj;
            // In source-code mode every value line ends with a semicolon, so each line reads as a
            // statement.
            _join = sourceCodeMode ? $";{Environment.NewLine}" : Environment.NewLine;
            _sourceCodeMode = sourceCodeMode;
            _verboseMode = verboseMode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="join"></param>
        public LanreLixMessageMemberFormat(object obj, string join, bool sourceCodeMode = false, bool verboseMode = false)
        {
            _obj = obj;
            // The caller picks the line terminator here; the sourceCodeMode flag still controls
            // the header, footer and the "prefix.name = value" layout.
            _join = join;
            _sourceCodeMode = sourceCodeMode;
            _verboseMode = verboseMode;
        }

        /// <summary>
        /// Generic implementation to return the names and values of all members and members of members of public instance properties and fields.
        /// </summary>
        /// <param name="obj">The instance to parse</param>
        /// <param name="fieldPrefix">Prefix to put before resulting member texts</param>
        /// <param name="fieldSuffix">Suffix to put afer resulting member texts</param>
        /// <returns>A string representing the the names and values of all members and members of members of public instance properties and fields.</returns>
        public static string MemberToString(object obj, string fieldPrefix, string fieldSuffix, bool sourceCodeMode = false, bool verboseMode = false)
        {
            // obj must not be null, because obj.GetType() is read to build the header and footer.
            StringBuilder outputStrBldr = new StringBuilder();

            // fieldPrefix becomes the text before each member name in source-code mode, and
            // fieldSuffix ends every value line. The type name is passed as both member and type
            // name, so for a class Foo in source-code mode the header declares "Foo my_Foo;"
            // inside an opened brace. The footer "POST(new _InsertMessageTypeHere_(my_Foo));" then
            // closes that brace.
            MemberToStringInternal(outputStrBldr, obj, fieldPrefix, fieldSuffix,
                        GenerateObjectHeader(string.Empty, string.Empty, string.Format(sourceCodeMode ? ";{0}" : "{0}", Environment.NewLine), obj.GetType().Name, obj.GetType().Name, sourceCodeMode),
                        sourceCodeMode ? $"\tPOST(new _InsertMessageTypeHere_({GetObjectVariableName(obj.GetType().Name)}));{Environment.NewLine}}}" : string.Empty, "\t", sourceCodeMode, verboseMode);
            return outputStrBldr.ToString();
        }

        /// <summary>
        /// Generic implementation to return the names and values of all members and members of members of public instance properties and fields.
        /// </summary>
        /// <param name="obj">The instance to parse</param>
        /// <returns>A string representing the the names and values of all members and members of members of public instance properties and fields.</returns>
        public static string MemberToString(object obj, bool sourceCodeMode = false, bool verboseMode = false)
        {
            StringBuilder outputStrBldr = new StringBuilder();

            // The prefix is my_<TypeName>, so a member Count = 3 of a Foo in source-code mode
            // becomes "\tmy_Foo.Count = 3;".
            MemberToStringInternal(outputStrBldr, obj, GetObjectVariableName(obj.GetType().Name), sourceCodeMode ? $";{Environment.NewLine}" : Environment.NewLine,
                        GenerateObjectHeader(string.Empty, string.Empty, string.Format(sourceCodeMode ? ";{0}" : "{0}", Environment.NewLine), obj.GetType().Name, obj.GetType().Name, sourceCodeMode),
                        sourceCodeMode ? $"\tPOST(new _InsertMessageTypeHere_({GetObjectVariableName(obj.GetType().Name)}));{Environment.NewLine}}}" : string.Empty, "\t", sourceCodeMode, verboseMode);
            return outputStrBldr.ToString();
        }

        public override string ToString()
        {
            StringBuilder outputStrBldr = new StringBuilder();

            // Same layout as the static overload without prefix and suffix, but it uses the stored
            // join text and flags.
            MemberToStringInternal(outputStrBldr, _obj, GetObjectVariableName(_obj.GetType().Name), _join,
                        GenerateObjectHeader(string.Empty, string.Empty, string.Format(_sourceCodeMode ? ";{0}" : "{0}", Environment.NewLine), _obj.GetType().Name, _obj.GetType().Name, _sourceCodeMode),
                        _sourceCodeMode ? $"\tPOST(new _InsertMessageTypeHere_({GetObjectVariableName(_obj.GetType().Name)}));{Environment.NewLine}}}" : string.Empty, "\t", _sourceCodeMode, _verboseMode);
            return outputStrBldr.ToString();
        }
        /// <summary>
        /// Writes one header line with the item count followed by every item's dump. Nothing is
        /// written for a null or empty sequence. A null item writes nothing but still takes an
        /// item number.
        /// </summary>
        static private void ListToString(StringBuilder sb, string name, string parentObjectName, object value, IEnumerable ienum, string itemPrefix, string itemSuffix, string indentString, bool sourceCodeMode, bool verboseMode)
        {
            if (sb != null && ienum != null)
            {
                // Items are written to a separate buffer first, because the count in the header is
                // only known after enumeration ends, and the header has to come before the items.
                StringBuilder outStrBldr = new StringBuilder();
                // Passed as the item header's trailing text, so every item header ends with the
                // item suffix plus one more tab.
                string nextIndentString = $"{itemSuffix}\t";
                int numItems = 0;
                foreach (object item in ienum)
                {
                    // In source-code mode itemPrefix is my_<listName>, so the second item of a
                    // list Items is named "my_Items1". In text mode the prefix is just the index.
                    string nextItemPrefix = $"{itemPrefix}{numItems}";
                    MemberToStringInternal(outStrBldr, item, nextItemPrefix, itemSuffix,
                                GenerateListItemObjectHeader(name, indentString, nextIndentString, numItems, item?.GetType().Name, sourceCodeMode),
                                GenerateListItemObjectFooter(nextItemPrefix, name, itemSuffix, indentString, parentObjectName, sourceCodeMode),
                                $"{indentString}\t", sourceCodeMode, verboseMode);
                    numItems++;
                }
                // When the enumeration yields nothing, not even the header is written.
                if (numItems > 0)
                {
                    // Text mode with indent "\t", list Items and 2 items gives "\tList Items
                    // Length: 2:", then two line breaks and the item dumps. Source-code mode gives
                    // a "// List Items Length 2" comment line.
                    sb.AppendFormat(sourceCodeMode? "{0}// List {1} Length {2} {3}{4}" : "{0}List {1} Length: {2}:{3}{3}{4}",
                                    indentString, name, numItems, Environment.NewLine, outStrBldr.ToString());
                }
            }
        }

        /// <summary>
        /// Appends obj's dump to sb; a null obj adds nothing. For other reference types, each
        /// public field or property goes to one of three buffers: outList for scalar lines,
        /// outValue for registered nested types, outObject for enumerables. These are emitted in
        /// that order between outputPrefix and outputSuffix.
        /// </summary>
        static private void MemberToStringInternal(StringBuilder sb, object obj, string valuePrefix, string valueSuffix, string outputPrefix, string outputSuffix, string indentString, bool sourceCodeMode, bool verboseMode)
        {
            if (obj != null)
            {
                // Strings, enums and other value types are not expanded into members; they take
                // the single-line branch at the end.
                if (obj.GetType() != typeof(string) && !obj.GetType().IsEnum && !obj.GetType().IsValueType)
                {
                    StringBuilder outValue = new StringBuilder();
                    StringBuilder outList = new StringBuilder();
                    StringBuilder outObject = new StringBuilder();
                    // Activator.CreateInstance needs a public parameterless constructor, so it is
                    // only called when the class has one. The instance created is not used
                    // afterwards.
                    object defaultValueObj = obj.GetType().GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(obj.GetType()) : null;
                    // Becomes true at the first field or property not judged a default value. This
                    // includes null and enumerable members, because isDefaultValue is only set on
                    // the scalar path.
                    bool wrotePropertyName = false;
                    int wrotePropertyNamePosition = 0;
                    // GetMembers without binding flags returns public members only, static ones
                    // included. Methods, events and nested types are dropped by the member-type
                    // check below.
                    MemberInfo[] propMembers = obj.GetType().GetMembers();
                    foreach (MemberInfo propMember in propMembers)
                    {
                        MemberTypes memberType = propMember.MemberType;
                        if (memberType.Equals(MemberTypes.Property) || memberType.Equals(MemberTypes.Field))
                        {
                            string name = null;
                            object value = null;
                            string typeName = null;
                            Type type = null;
                            bool isDefaultValue = false;

                            if (memberType.Equals(MemberTypes.Field))
                            {
                                FieldInfo fieldInfo = (FieldInfo)propMember;

                                name = fieldInfo.Name;
                                value = fieldInfo.GetValue(obj);
                                type = fieldInfo.FieldType;
                            }
                            else if (memberType.Equals(MemberTypes.Property))
                            {
                                PropertyInfo propertyInfo = (PropertyInfo)propMember;
                                name = propertyInfo.Name;
                                // Indexers need arguments to be read, so their value stays null
                                // and the null check below skips them.
                                if (propertyInfo.GetIndexParameters().Length == 0)
                                {
                                    value = propertyInfo.GetValue(obj, null);
                                }
                                type = propertyInfo.PropertyType;
                            }
                            typeName = GetTypeString(type);

                            wrotePropertyNamePosition = outValue.Length;

                            // Members that are null, or whose text equals the ignore string set
                            // through SetIgnoreString, produce no output at all.
                            if (name != null
                                && value != null
                                && value.ToString() != _ignoreString)
                            {
                                IEnumerable ienum = value as IEnumerable;
                                // String implements IEnumerable of char, so it is routed to the
                                // scalar path explicitly rather than being dumped as a list of
                                // characters.
                                if (ienum == null || value.GetType() == typeof(string))
                                {
                                    // Verbose mode treats nothing as a default. Otherwise
                                    // IsDefaultValue decides, so an int member holding 0 or a
                                    // false bool is left out.
                                    isDefaultValue = !verboseMode && (value != null ? IsDefaultValue(value) : true);
                                    if (!isDefaultValue)
                                    {
                                        // The lookup uses the member's declared type, not the
                                        // runtime type of its value.
                                        if (_additionalParseTypes.ContainsKey(type))
                                        {
                                            string nextIndentString = $"{indentString}\t";
                                            if (_additionalParseTypes[type] != null)
                                            {
                                                // The custom parser gets the value, a line format
                                                // "<indent>\t{0}<suffix>" and the member path
                                                // "prefix.name". A non-blank result is wrapped in a
                                                // type comment and braces.
                                                string subResult = _additionalParseTypes[type].Invoke(value, $"{nextIndentString}{{0}}{valueSuffix}", $"{valuePrefix}.{name}");
                                                if (!string.IsNullOrWhiteSpace(subResult))
                                                {
                                                    outValue.AppendFormat("{0}// Object {1} of type {2}{3}", indentString, name, type, Environment.NewLine);
                                                    outValue.AppendFormat("{0}{{{1}", indentString, Environment.NewLine);
                                                    outValue.Append(subResult);
                                                    outValue.AppendFormat("{0}}}{1}", indentString, Environment.NewLine);
                                                }
                                            }
                                            else
                                            {
                                                // A registered type without a parser is expanded by
                                                // recursion. In source-code mode its members are
                                                // assigned to my_<name>, which the header declares
                                                // and the footer assigns back to prefix.name.
                                                MemberToStringInternal(outValue, value,
                                                                        sourceCodeMode? GetObjectVariableName(name) : string.Empty, valueSuffix,
                                                                        GenerateObjectHeader(indentString, valuePrefix, valueSuffix, name, typeName, sourceCodeMode),
                                                                        GenerateObjectFooter(indentString, valuePrefix, valueSuffix, name, sourceCodeMode),
                                                                        nextIndentString, sourceCodeMode, verboseMode);
                                            }
                                        }
                                        else
                                        {
                                            if ((!isDefaultValue || type == typeof(bool) || type.IsEnum)
                                                && (value.GetType() != typeof(string) || (value.GetType() == typeof(string) && !_ignoreString.Equals(value as string))))
                                            {
                                                // With prefix my_Foo, suffix ";\r\n" and indent
                                                // "\t", an int member Count of 3 becomes
                                                // "\tmy_Foo.Count = 3;". Text mode drops the prefix:
                                                // "\tCount = 3".
                                                outList.AppendFormat(sourceCodeMode? "{0}{1}.{2} = {3}{4}" : "{0}{2} = {3}{4}", indentString, valuePrefix, name, GetValueString(value), valueSuffix);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other enumerable member is dumped as a list, with item
                                    // variables named after the member in source-code mode.
                                    ListToString(outObject, name, valuePrefix, value, ienum, sourceCodeMode? GetObjectVariableName(name) :string.Empty, valueSuffix, indentString, sourceCodeMode, verboseMode);
                                }
                            }
                            if (!wrotePropertyName && !isDefaultValue)
                                wrotePropertyName = true;
                        }
                    }
                    // Nothing is written, not even the header, when an object has no output, for
                    // example because every member is null or default.
                    if ((outList.Length > 0 && wrotePropertyName) || outValue.Length + outObject.Length > 0)
                    {
                        sb.Append(outputPrefix);
                        sb.Append(outList.ToString());
                        sb.Append(outValue.ToString());
                        sb.Append(outObject.ToString());
                        sb.Append(outputSuffix);
                    }
                }
                else
                {
                    // Writes indent, the value's full type name and its quoted text. An int 5 at
                    // indent "\t" gives "\tSystem.Int32: \"5\"" followed by the suffix.
                    sb.AppendFormat("{0}{3}: \"{1}\"{2}", indentString, obj, valueSuffix, obj.GetType());
                }
            }
        }
        /// <summary>
        /// Source-code mode opens a brace block, then declares "Type
        /// my_&lt;member&gt;&lt;suffix&gt;". Text mode writes an empty line, then "Object
        /// &lt;member&gt; of Type &lt;type&gt;:".
        /// </summary>
        static private string GenerateObjectHeader(string indentString, string valuePrefix, string valueSuffix, string memberName, string typeNameofValue, bool sourceCodeMode)
        {
            StringBuilder headerStrBldr = new StringBuilder();
            if (sourceCodeMode)
            {
                headerStrBldr.AppendLine($"{indentString}// Object of type {typeNameofValue}");
                headerStrBldr.AppendLine($"{indentString}{{");
                headerStrBldr.AppendLine($"\t{indentString}{typeNameofValue} {GetObjectVariableName(memberName)}{valueSuffix}");
            }
            else
            {
                headerStrBldr.AppendLine();
                headerStrBldr.AppendLine($"{indentString}Object {memberName} of Type {typeNameofValue}:");
            }
            return headerStrBldr.ToString();
        }
        /// <summary>
        /// Source-code mode assigns the nested variable back to its owner, as in "\tmy_Foo.Bar =
        /// my_Bar;", then closes the brace opened by the header. Text mode only adds a line break.
        /// </summary>
        static private string GenerateObjectFooter(string indentString, string valuePrefix, string valueSuffix, string name, bool sourceCodeMode)
        {
            StringBuilder footerStrBldr = new StringBuilder();
            if (sourceCodeMode)
            {
                footerStrBldr.AppendLine();
                footerStrBldr.AppendFormat("\t{0}{1}.{2} = {3}{4}", indentString, valuePrefix, name, GetObjectVariableName(name), valueSuffix);
                footerStrBldr.AppendLine($"{indentString}}}");
            }
            else
            {
                footerStrBldr.AppendLine();
            }
            return footerStrBldr.ToString();
        }
        /// <summary>
        /// joinStr is the item suffix plus a tab, so text mode writes e.g. "\t Items Item #0:"
        /// followed by that suffix.
        /// </summary>
        static private string GenerateListItemObjectHeader(string name, string indentString, string joinStr, int index, string typeName, bool sourceCodeMode)
        {
            StringBuilder headerStrBldr = new StringBuilder();
            if (sourceCodeMode)
            {
                headerStrBldr.AppendLine($"{indentString}{{");
                headerStrBldr.AppendLine($"\t{indentString}// {name} Item {index}");
                headerStrBldr.AppendLine($"\t{indentString}{typeName} {GetObjectVariableName(name)}{index}{joinStr}");
            }
            else
            {
                headerStrBldr.AppendLine($"{indentString} {name} Item #{index}:{joinStr}");
            }
            return headerStrBldr.ToString();
        }
        /// <summary>
        /// In source-code mode the finished item is added to its owner, as in
        /// "my_Foo.Items.AddTail(my_Items0)", before the item's brace block closes.
        /// </summary>
        static private string GenerateListItemObjectFooter(string listItemVariableName, string listObjectName, string itemSuffix, string indentString, string parentObjectVariableName, bool sourceCodeMode)
        {
            StringBuilder footerStrBldr = new StringBuilder();
            if (sourceCodeMode)
            {
                footerStrBldr.AppendLine();
                footerStrBldr.AppendFormat("\t{0}{1}.{2}.AddTail({3}){4}", indentString, parentObjectVariableName, listObjectName, listItemVariableName, itemSuffix);
                footerStrBldr.AppendLine($"{indentString}}}");
            }
            else
            {
                footerStrBldr.AppendLine();
            }
            return footerStrBldr.ToString();
        }
        /// <summary>
        /// Every generated variable name goes through this, so header declarations, assignments and
        /// footers agree: "Bar" becomes "my_Bar".
        /// </summary>
        static private string GetObjectVariableName(string name)
        {
            return $"my_{name}";
        }
        /// <summary>
        /// Builds the generic argument list from short names, so Dictionary&lt;string, int&gt;
        /// gives "Dictionary`2&lt;String, Int32&gt;". The comma is only added when the last
        /// character is not the opening '&lt;'.
        /// </summary>
        static private string GetTypeString(Type type)
        {
            string rv = string.Empty;
            if (type.IsGenericType)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}<", type.Name);
                foreach (Type gType in type.GenericTypeArguments)
                {
                    if (sb[sb.Length - 1] != '<') sb.Append(", ");
                    sb.Append(gType.Name);
                }

                rv = sb.Append(">").ToString();
            }
            else
            {
                rv = type.Name;
            }
            return rv;
        }
        /// <summary>
        /// Bools become lower-case "true" or "false", as in C# literals, and strings are quoted.
        /// Other values use the invariant culture, so 1.5 is written "1.5" under any locale.
        /// </summary>
        static private string GetValueString(object value)
        {
            string rv = string.Empty;
            if (value == null)
            {
                rv = "<NULL>";
            }
            else if (value is bool)
            {
                rv = Convert.ToString(value, CultureInfo.InvariantCulture).ToLower();
            }
            else if (value is string)
            {
                rv = $"\"{value}\"";
            }
            else
            {
                rv = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return rv;
        }
        /// <summary>
        /// Types registered with a parser never count as default. Value types compare with their
        /// zero value, e.g. 0 or false. Classes with a public parameterless constructor compare
        /// each public field and property with those of a fresh instance. Any other class counts as
        /// not default.
        /// </summary>
        static private bool IsDefaultValue(object obj)
        {
            bool rv = true;
            if (obj != null)
            {
                Type type = obj.GetType();
                if (_additionalParseTypes.ContainsKey(type) && _additionalParseTypes[type] != null)
                {
                    rv = false;
                }
                else if (type.IsValueType)
                {
                    if (type.Equals(typeof(string)))
                    {
                        rv = _ignoreString.Equals(obj as string);
                    }
                    else
                    {
                        rv = obj.Equals(Activator.CreateInstance(type));
                    }
                }
                else if (type.GetConstructor(Type.EmptyTypes) != null)
                {
                    object defaultValueObj = Activator.CreateInstance(type);
                    int nMembers = 0;
                    MemberInfo[] propMembers = type.GetMembers();
                    foreach (MemberInfo propMember in propMembers)
                    {
                        Type propMemberType = null;
                        object propMemberValue = null;
                        object defaultMemberValue = null;
                        if (MemberTypes.Field.Equals(propMember.MemberType))
                        {
                            var fieldInfo = (propMember as FieldInfo);
                            propMemberType = fieldInfo.FieldType;
                            propMemberValue = fieldInfo.GetValue(obj);
                            defaultMemberValue = fieldInfo.GetValue(defaultValueObj);
                            nMembers++;
                        }
                        else if (MemberTypes.Property.Equals(propMember.MemberType))
                        {
                            var propertyInfo = (propMember as PropertyInfo);
                            propMemberType = propertyInfo.PropertyType;
                            propMemberValue = propertyInfo.GetValue(obj);
                            defaultMemberValue = propertyInfo.GetValue(defaultValueObj);
                            nMembers++;
                        }
                        if (propMemberValue != null)
                        {
                            // Registered member types are checked recursively; the first
                            // non-default member ends the scan.
                            if (_additionalParseTypes.ContainsKey(propMemberType))
                            {
                                rv = IsDefaultValue(propMemberValue);
                                if (!rv) break;
                            }
                            else
                            if (!propMemberValue.Equals(defaultMemberValue))
                            {
                                // A list member whose fresh-instance value is null still counts as
                                // default while it is empty; one or more items makes the object
                                // non-default.
                                if (defaultMemberValue == null && propMemberValue != null && propMemberValue is IList)
                                {
                                    if ((propMemberValue as IList).Count > 0)
                                    {
                                        rv = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    rv = false;
                                    break;
                                }
                            }
                        }
                    }
                    // A type with no public fields or properties is never treated as default, so
                    // it is still printed.
                    rv = nMembers > 0 ? rv : false;
                }
                else
                {
                    rv = false;
                }
            }
            return rv;
        }
        /// <summary>
        /// Keys are declared member types to expand. A null value means recursive reflection; a
        /// non-null one is a formatter called with value, line format and member path.
        /// </summary>
        static Dictionary<Type, Func<object, string, string, string>> _additionalParseTypes = new Dictionary<Type, Func<object, string, string, string>>();

        /// <summary>
        /// The ignore string is static, so changing it affects every dump from then on.
        /// </summary>
        static public void SetIgnoreString(string newValue)
        {
            _ignoreString = newValue;
        }
        static string _ignoreString = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="typeToAdd"></param>
        /// <param name="parseFunction"></param>
        static public void AddAdditionalParseType(Type typeToAdd, Func<object, string, string, string> parseFunction = null)
        {
            // Registering an existing type with a null parser keeps its current parser; a non-null
            // parser replaces it.
            if (!_additionalParseTypes.ContainsKey(typeToAdd))
            {
                _additionalParseTypes.Add(typeToAdd, parseFunction);
            }
            else if (parseFunction != null)
            {
                _additionalParseTypes[typeToAdd] = parseFunction;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="typesToAdd"></param>
        static public void AddAdditionalParseTypeRange(IEnumerable<Type> typesToAdd)
        {
            // Only types not yet registered are added, each without a parser; existing parsers
            // stay untouched.
            foreach (Type typeToAdd in typesToAdd)
            {
                if (!_additionalParseTypes.ContainsKey(typeToAdd))
                {
                    _additionalParseTypes.Add(typeToAdd, null);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="TypeToRemove"></param>
        static public void RemoveAdditionalParseType(Type TypeToRemove)
        {
            // A removed type is no longer expanded, so its members fall back to a single scalar
            // line built from ToString.
            if (_additionalParseTypes.ContainsKey(TypeToRemove))
            {
                _additionalParseTypes.Remove(TypeToRemove);
            }
        }
    }
}
