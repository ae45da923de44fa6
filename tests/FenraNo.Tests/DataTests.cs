/*
 * Checks the dynamic object that mirrors a data class's fields, its flags view of an enum, the
 * member dump formatter in plain and source-code modes, region element codes and localized names,
 * the numeric-type check and base-path cutting. Field names are normalised on the way in: the test
 * expects m_sName, _count and bFlag to be read as Name, Count and BFlag.
 */
using System;
using System.Collections.Generic;
using FenraNo.Base;
using FenraNo.Diagnostics;
using FenraNo.Helpers;
using Xunit;

namespace FenraNo.Tests
{
    public class DataTests
    {
        /// <summary>
        /// The nullable bFlag is read back as bool, and a null value comes out as false.
        /// </summary>
        public class DataRec
        {
            public string m_sName;
            public int _count;
            public bool? bFlag;
        }

        [Flags]
        public enum Access { None = 0, Read = 1, Write = 2, Exec = 4, ReadWrite = 3 }

        public class Pt
        {
            public int X = 1;
            public int Y = 0;
            public string Name = "p";
        }

        [Fact]
        public void DynamicObjectMirrorsADataClass()
        {
            var data = new LanreLixDynamicObject();
            // Initialize creates entries with default values from the type alone, before any
            // instance is seen. Reading an unknown key throws KeyNotFoundException.
            data.Initialize(typeof(DataRec));
            Assert.Null(data.Get<string>("Name"));
            Assert.Equal(0, data.Get<int>("Count"));
            Assert.False(data.Get<bool>("BFlag"));

            // Update copies the field values in and keeps the passed instance as SourceData.
            data.Update(new DataRec { m_sName = "b", _count = 5, bFlag = null });
            Assert.Equal("b", data.Get<string>("Name"));
            Assert.Equal(5, data.Get<int>("Count"));
            Assert.False(data.Get<bool>("BFlag"));
            Assert.Equal("b", ((DataRec)data.SourceData).m_sName);
            Assert.Throws<KeyNotFoundException>(() => data.Get<string>("Nope"));
        }

        public class Outer
        {
            [System.ComponentModel.DefaultValue(typeof(System.Dynamic.ExpandoObject))]
            public DataRec Inner;
            public string m_sName;
        }

        [Fact]
        public void UpdateWithANullNestedObjectStillUpdatesTheOtherFields()
        {
            var data = new LanreLixDynamicObject();
            data.Initialize(typeof(Outer));
            // A null nested object must not stop the copy of the fields beside it.
            data.Update(new Outer { Inner = null, m_sName = "b" });
            Assert.Equal("b", data.Get<string>("Name"));
        }

        [Fact]
        public void EnumToFlagsGivesOneEntryPerMember()
        {
            var data = new LanreLixDynamicObject();
            // Each enum member gets one bool that is true when all its bits are set. ReadWrite (3)
            // is true because Read (1) and Write (2) are both set, and None (0) is false.
            data.EnumToFlags(Access.Read | Access.Write);
            Assert.False(data.Get<bool>("None"));
            Assert.True(data.Get<bool>("Read"));
            Assert.True(data.Get<bool>("Write"));
            Assert.False(data.Get<bool>("Exec"));
            Assert.True(data.Get<bool>("ReadWrite"));
        }

        /// <summary>
        /// Without a parameterless constructor, MemberToString has to dump the instance it is given
        /// rather than create one.
        /// </summary>
        public class NamedPt
        {
            public string Name;
            public NamedPt(string name) { Name = name; }
        }

        [Fact]
        public void MemberDumpTakesAClassWithoutParameterlessConstructor()
        {
            string nl = Environment.NewLine;
            Assert.Equal(nl + "Object NamedPt of Type NamedPt:" + nl + "\tName = \"q\"" + nl,
                LanreLixMessageMemberFormat.MemberToString(new NamedPt("q")));
        }

        [Fact]
        public void MemberDumpLeavesDefaultsOut()
        {
            string nl = Environment.NewLine;
            // "Default" means the field type's default, not the field initializer. X = 1 is
            // printed even though every new Pt has it, while Y = 0 is left out. String values are
            // quoted.
            Assert.Equal(nl + "Object Pt of Type Pt:" + nl + "\tX = 1" + nl + "\tName = \"p\"" + nl,
                LanreLixMessageMemberFormat.MemberToString(new Pt()));
            // In source-code mode the dump is a C# snippet that declares my_Pt, assigns each
            // non-default field and ends with a POST placeholder call.
            Assert.Equal("// Object of type Pt" + nl + "{" + nl + "\tPt my_Pt;" + nl + nl + "\tmy_Pt.X = 1;" + nl
                + "\tmy_Pt.Name = \"p\";" + nl + "\tPOST(new _InsertMessageTypeHere_(my_Pt));" + nl + "}",
                LanreLixMessageMemberFormat.MemberToString(new Pt(), sourceCodeMode: true));
        }

        [Fact]
        public void RegionElementCodesAndNames()
        {
            // The numeric code "036" parses to 36, and a non-numeric code gives -1. LocalizedName
            // returns the fifth argument for "de-de" but falls back to the third for plain "de".
            var region = new LanreLixRegionElement("AUS", "036", "Australia US", "Australia GB", "Australien", "Australie", "Australia ES", "Australia IT");
            Assert.Equal(36, region.NumericCodeInt());
            Assert.Equal(-1, new LanreLixRegionElement("X", "x", "", "", "", "", "", "").NumericCodeInt());
            Assert.Equal("Australien", region.LocalizedName("de-de"));
            Assert.Equal("Australia US", region.LocalizedName("de"));
        }

        [Fact]
        public void OnlyNumbersAreNumTypes()
        {
            Assert.True(5.IsNumType());
            Assert.True(2.5m.IsNumType());
            Assert.False('c'.IsNumType());
            Assert.False("5".IsNumType());
            // A nullable int type is not counted as numeric; neither are a char or the string "5".
            Assert.False(typeof(int?).IsNumType());
        }

        [Fact]
        public void BasePathIsCutAtTheLastDotOutsideBrackets()
        {
            // The path is cut at the last dot outside brackets. The dot inside [x.y] is skipped,
            // so "a.b[x.y]" gives "a", and a path with no dot gives an empty string.
            Assert.Equal("cMyInstance.aIntAttribute.cTopClass.aString[1].aChar",
                LanreLixPathHelper.GetBasePath("cMyInstance.aIntAttribute.cTopClass.aString[1].aChar.aChar"));
            Assert.Equal("a", LanreLixPathHelper.GetBasePath("a.b[x.y]"));
            Assert.Equal("", LanreLixPathHelper.GetBasePath("abc"));
            Assert.Throws<ArgumentNullException>(() => LanreLixPathHelper.GetBasePath(null));
        }
    }
}
