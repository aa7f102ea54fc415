// Stand-in for the string marker of the tool the code was built with: Pr.X(text) marks a literal
// for that tool. The arguments are already plain text, so it hands the text back as it is.
public static class Pr
{
    public static string X(string text)
    {
        return text;
    }
}
