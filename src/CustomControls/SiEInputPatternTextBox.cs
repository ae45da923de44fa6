/*
 * Text box input patterns Default, IntOnly and FloatOnly, implicitly numbered 0 to 2.
 */
namespace FenraNo.CustomControls
{
    public enum SiEInputPatternTextBox
    {
        Default,
        IntOnly,
        FloatOnly
    }
}
