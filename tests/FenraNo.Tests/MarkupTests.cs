using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// The colour-scheme choice from the command line. The markup extensions, selectors and bindings need
    /// PresentationCore/PresentationFramework and do not load under Mono; the render-target registry rests on a
    /// property-changed callback, which Mono's WindowsBase does not call.
    /// </summary>
    public class MarkupTests
    {
        [Theory]
        [InlineData(new[] { "/colorscheme=\"Dark\"" }, "Dark")]
        [InlineData(new[] { "-colorscheme:dark", "-colorscheme:default" }, "Default")]
        [InlineData(new[] { "-colorscheme:purple", "colorscheme:dark", "-theme:dark" }, "None")]
        public void ColorSchemeIsTakenFromTheLastRecognisedArgument(string[] args, string expected)
        {
            BriraRoColorSchemeSelector.SelectColorScheme(args, BriraRoColorSchemeSelector.EColorSchemes.None);
            Assert.Equal(expected, BriraRoColorSchemeSelector.CurrentColorScheme.ToString());
        }
    }
}
