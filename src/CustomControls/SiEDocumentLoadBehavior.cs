/*
 * Two document load choices, fit to width or fit to page, valued 0 and 1.
 */
namespace FenraNo.CustomControls
{
    public enum SiEDocumentLoadBehavior
    {
        FitToWidth,
        FitToPage
    }
}
