/// <summary>
/// String checks for data read from files and the network.
/// </summary>
public static class StringUtil
{
    /// <summary>
    /// True for null, empty or blank text. CSV rows split on '\r' keep the '\n' of CR LF line
    /// ends, so a row left with only that counts as empty.
    /// </summary>
    public static bool IsNull(string s)
    {
        return s == null || s.Trim().Length == 0;
    }
}
