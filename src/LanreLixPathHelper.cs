using System;

namespace FenraNo
{
  /// <summary>
  /// Provides the means to get a base path in a property path
  /// </summary>
  /// <remarks>Provides the means to get a base path in a property path.
  /// To see the difference when you use the <see cref="LanreLixPathHelper.GetBasePath"/>
  /// or the <see cref="System.IO.Path.GetDirectoryName"/> methods, just try it:
  /// all methods return exactly the same string if you input a typical path (without brackets)
  /// It results that the last dot character acts exactly as a directory separator.</remarks>
  /// <example>In short: your baseName for your path "cMyInstance.aIntAttribute.cTopClass.aString[1].aChar.aChar" 
  /// is "cMyInstance.aIntAttribute.cTopClass.aString[1].aChar"
  /// So, GetBasePath("cMyInstance.aIntAttribute.cTopClass.aString[1].aChar.aChar") will return "cMyInstance.aIntAttribute.cTopClass.aString[1].aChar".
  /// If there are bracketed sections in the path, they will be scanned first, and a bracket counter is created to conform the
  /// nested-bracket levels. The cursor peeks after the encounter of a dot, but in the nested-bracket-levels it only peeks after the bracket maximum levels.</example>
  public static class LanreLixPathHelper
  {
    /// <summary>
    /// Gets the base path from a specified property path
    /// </summary>
    /// <param name="path">the path to find the base path</param>
    /// <returns>the basePath</returns>
    public static string GetBasePath(this string path)
    {
      if (path == null) throw new ArgumentNullException("path");
      // '.' means the scan is outside any bracket. Otherwise this holds the kind of bracket being
      // matched, and bracketCount tracks its nesting.
      var currentBrackets = '.';//bracket initiator default is the dot initially
      var bracketCount = 0;

      // The path is scanned from the end, so the first dot found outside brackets is the last
      // separator. Example: "a.b[x.y]" gives "a", because the dot inside the brackets is skipped.
      for (var i = path.Length - 1; i >= 0; i--)
      {
        switch (path[i])
        {
          case ')'://parantheses in path encountered?
            if (currentBrackets == '.')//new brackets?
              currentBrackets = '(';//change the bracket-initiator to the parantheses
            // Only the bracket kind that opened the group is counted. The other kind nested inside
            // it is ignored.
            if (currentBrackets == '(')//a parantheses can be deeper nested
              bracketCount++;//the next part of paranthesed path later on
            break;
          case ']'://look at parantheses
            if (currentBrackets == '.')
              currentBrackets = '[';
            if (currentBrackets == '[')
              bracketCount++;
            break;
          case '(':
            if (currentBrackets == '(')//now the last bracket-part has been scanned
              bracketCount--;
            // When the count returns to 0, dots count as separators again.
            if (bracketCount == 0)//all deeper nested paths has been scanned out
              currentBrackets = '.';
            break;
          case '[':
            if (currentBrackets == '[')
              bracketCount = bracketCount - 1;
            if (bracketCount == 0)
              currentBrackets = '.';
            break;
          case '.':
            if (currentBrackets == '.')//only scan for base path, if not in any bracket at the end of name snippet
              return path.Substring(0, i);//path end reached
            break;
        }
      }
      // A path with no dot outside brackets, including an empty path, has no base, so an empty
      // string is returned.
      return string.Empty;
    }
  }
}
