/// <summary>
/// Stand-in for the obfuscator's tables of hidden strings and flags. pa returns an opaque token
/// made from the id alone (its decimal form), never the hidden text; oy returns true.
/// </summary>
internal static class AppSupport
{
    public static string pa(int id)
    {
        return id.ToString();
    }

    public static bool oy(int id)
    {
        return true;
    }
}
