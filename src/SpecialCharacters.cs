/// <summary>
/// Exposes three static, mutable values named for quote and slash characters.
/// </summary>
public static class SpecialCharacters
{
    public static char doublequotes = '♦';
    public static string singlequotes = "◙";
    public static string backslash = "/";
}
