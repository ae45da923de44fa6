/*
 * Style pattern enums for controls, most with explicit numbers, so adding a member does not shift
 * existing values. Where a Small variant exists, its value is one more than its base, for example
 * List 2 and ListSmall 3, or BevelOnPressed 8 and BevelOnPressedSmall 9. Many enums share
 * OnlyContent = 1000 as a content-only choice.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Markup.Localizer;

namespace FenraNo.CustomControls
{
    public enum SiEStylePatternButton
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        BevelOnPressed = 8,
        BevelOnPressedSmall = 9,
        /// <summary>
        /// OnlyContent uses the same value, 1000, in every enum here that has it.
        /// </summary>
        OnlyContent = 1000
    }
    public enum SiEStylePatternCheckBox
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        OnlyContent = 1000
    }
    public enum SiEStylePatternComboBox
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        OnlyContent = 1000
    }
    public enum SiEStylePatternExpander
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,

        /// <summary>
        /// SidePanel sits at 500, apart from the paired values and below OnlyContent.
        /// </summary>
        SidePanel = 500,
        OnlyContent = 1000
    }

    /// <summary>
    /// Specifies the possible source Style of a LanreLixHeader
    /// </summary>
    public enum SiEStylePatternHeader
    {
        HeaderList,
        HeaderTable,
        HeaderSidePanel,
        SubHeaderList,
        SubHeaderTable,
        SubHeaderSidePanel,
        IconHeaderTable,
        /// <summary>
        /// HeaderList to IconHeaderTable take 0 to 6; value 7 is skipped, HeaderWindow is 8 and
        /// SubHeaderWindow follows as 9.
        /// </summary>
        HeaderWindow = 8,
        SubHeaderWindow
    }
    public enum SiEStylePatternListBox
    {
        Default = 0,
        DefaultSmall = 1,
        OnlyContent = 1000
    }
    public enum SiEStylePatternProgressBar
    {
        Default = 0,
        DefaultSmall = 1,
        DefaultRadial = 2,
        DefaultRadialSmall = 3,
        Bevel = 4,
        /// <summary>
        /// FlatWaitIndicator takes 5 but is not a small variant of Bevel.
        /// </summary>
        FlatWaitIndicator = 5,

        /// <summary>
        /// The image patterns start at 20, so ErrorImage is 21.
        /// </summary>
        Image = 20,
        ErrorImage = 21
    }
    public enum SiEStylePatternRadioButton
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        OnlyContent = 1000
    }
    public enum SiEStylePatternTextBox
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        OnlyContent = 1000,

        /// <summary>
        /// Search at 2000 lies above OnlyContent.
        /// </summary>
        Search = 2000
    }
    public enum SiEStylePatternToggleButton
    {
        Default = 0,
        DefaultSmall = 1,
        List = 2,
        ListSmall = 3,
        Bevel = 4,
        BevelSmall = 5,
        BevelOnChecked = 8,
        BevelOnCheckedSmall = 9,
        ArrowLook = 10,
        
        OnlyContent = 1000,
        MessageBoxExpander = 1001
    }
    public enum SiEStylePatternToggleButtonContainer
    {
        /// <summary>
        /// Default and GlassAndArrowLook are both 1, so the two compare equal and cannot be told
        /// apart at run time; OnlyArrowLook is 2.
        /// </summary>
        Default = 1,
        GlassAndArrowLook = 1,
        OnlyArrowLook = 2
    }
    public enum SiEStylePatternSeparator
    {
        /// <summary>
        /// No explicit values, so Default is 0, BigArrow 1 and Tab 2.
        /// </summary>
        Default,
        BigArrow,
        Tab
    }
}
