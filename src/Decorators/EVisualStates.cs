namespace FenraNo.Decorators
{
    #region Enum

    /// <summary>
    /// States of the group "CommonStates". Apart from Automatic, each name is the name of its visual state.
    /// </summary>
    public enum EVisualCommonStates
    {
        /// <summary>
        /// The state is taken from the source element.
        /// </summary>
        Automatic,
        Normal,
        MouseOver,
        Pressed,
        Disabled
    }

    /// <summary>
    /// States of the group "FocusStates". Apart from Automatic, each name is the name of its visual state.
    /// </summary>
    public enum EVisualFocusStates
    {
        /// <summary>
        /// The state is taken from the source element.
        /// </summary>
        Automatic,
        Unfocused,
        Focused
    }

    /// <summary>
    /// States of the group "CheckStates". Apart from Automatic, each name is the name of its visual state.
    /// </summary>
    public enum EVisualCheckStates
    {
        /// <summary>
        /// The state is taken from the source element.
        /// </summary>
        Automatic,
        Unchecked,
        Checked,
        Indeterminate
    }

    /// <summary>
    /// States of the group "SelectionStates". Apart from Automatic, each name is the name of its visual state.
    /// </summary>
    public enum EVisualSelectionStates
    {
        /// <summary>
        /// The state is taken from the source element.
        /// </summary>
        Automatic,
        Unselected,
        Selected
    }

    #endregion
}
