namespace FenraNo.Markup
{
    /// <summary>
    /// Looks up resources in the sources that surrounded a markup extension when it was parsed.
    /// </summary>
    public interface SiIResourceSelectorContext
    {
        /// <summary>
        /// Returns the resource stored under <paramref name="resourceId"/>, or null when no source holds it.
        /// </summary>
        object TryFindResource(object resourceId);
    }
}
