namespace talnenia.Common
{
    /// <summary>
    /// What a test case step or automated item acts on.
    /// </summary>
    public enum AutomatedTarget
    {
        Command
    }

    /// <summary>
    /// How a step's Params are passed: s as a string, i parsed as an Int32.
    /// </summary>
    public enum ParamTypes
    {
        s,
        i
    }
}
