/*
 * Text box header item: editable text, search and watermark flags, watermark text, and settable
 * keyboard focus.
 */
namespace FenraNo.CustomControls
{
    public interface SiIMasterDetailControlHeaderItemTextBox : SiIMasterDetailControlHeaderItem
    {
        string Text { get; set; }
        bool IsSearch { get; }
        bool ShowWatermark { get; }
        string Watermark { get; }
        bool IsKeyboardFocused { get; set; }
    }
}
