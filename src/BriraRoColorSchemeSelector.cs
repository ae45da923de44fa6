/*
 * Picks a theme resource dictionary from the command line. SelectColorScheme scans the arguments
 * into the static CurrentColorScheme, and ProvideValue later maps that field to a pack URI for
 * XAML. SelectColorScheme must run before the markup is loaded; otherwise the field is still None
 * and the default theme is used.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Markup;

namespace FenraNo
{
  public class BriraRoColorSchemeSelector : MarkupExtension
  {
    #region Constants

    private const string _darkTheme = "pack://application:,,,/FenraNo;component/Themes/Dark/SiRDarkBaseResources.xaml";
    private const string _mintTheme = "pack://application:,,,/FenraNo;component/Themes/Mint/SiRMintBaseResources.xaml";
    private const string _defaultTheme = "pack://application:,,,/FenraNo;component/Themes/Default/SiRDefaultBaseResources.xaml";


    /// <summary>
    /// Matches a leading '-' or '/', a name, ':' or '=', and a value with optional quotes; for
    /// example /colorscheme="dark" gives argname colorscheme and argvalue dark.
    /// </summary>
    private const string _commandLinePattern = @"^[-/](?<argname>\w+)[:=]\""?(?<argvalue>.+?)\""?$";
    private const string _colorSchemeCmdLineArg = "colorscheme";
    private const string _darkColorSchemeCmdLineArg = "dark";
    private const string _mintColorSchemeCmdLineArg = "mint";
    private const string _defaultColorSchemeCmdLineArg = "default";


    #endregion

    #region Public properties

    public enum EColorSchemes
    {
      None,
      Default,
      Dark,
      Mint
    }

    /// <summary>
    /// Shared by every instance of the extension and set within this class only by
    /// SelectColorScheme.
    /// </summary>
    public static EColorSchemes CurrentColorScheme = EColorSchemes.None;

    #endregion

    #region Public methods
    
    public static void SelectColorScheme(string[] args, EColorSchemes defaultScheme)
    {
      CurrentColorScheme = defaultScheme;
      // Later arguments override earlier ones, so -colorscheme:dark followed by -colorscheme:mint
      // ends with Mint.
      foreach (var strCommandLineArg in args)
      {
        var regex = Regex.Match(strCommandLineArg, _commandLinePattern);

        if (regex.Groups.Count > 2)
        {
          if (_colorSchemeCmdLineArg.Equals(regex.Groups["argname"].Value, StringComparison.OrdinalIgnoreCase))
          {
            // The value is lowercased to compare against the lowercase constants; values other
            // than dark, mint or default leave the current scheme unchanged.
            switch (regex.Groups["argvalue"].Value.ToLower())
            {
              case _darkColorSchemeCmdLineArg:
                CurrentColorScheme = BriraRoColorSchemeSelector.EColorSchemes.Dark;
                break;
              case _mintColorSchemeCmdLineArg:
                CurrentColorScheme = BriraRoColorSchemeSelector.EColorSchemes.Mint;
                break;
              case _defaultColorSchemeCmdLineArg:
                CurrentColorScheme = BriraRoColorSchemeSelector.EColorSchemes.Default;
                break;
            }
          }
        }
      }
    }

    #endregion

    #region Overrides of MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      System.Uri themeToChoose;
      switch (CurrentColorScheme)
      {
        case BriraRoColorSchemeSelector.EColorSchemes.Dark:
          themeToChoose = new System.Uri(BriraRoColorSchemeSelector._darkTheme);
          break;
        case BriraRoColorSchemeSelector.EColorSchemes.Mint:
          themeToChoose = new System.Uri(BriraRoColorSchemeSelector._mintTheme);
          break;
        case BriraRoColorSchemeSelector.EColorSchemes.Default:
        // None, the value before SelectColorScheme runs, falls through to the default theme as
        // well.
        default:
          themeToChoose = new System.Uri(BriraRoColorSchemeSelector._defaultTheme);
          break;
      }
      return themeToChoose;
    }

    #endregion
  }
}
