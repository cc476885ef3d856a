// Stand-in for the program's hidden-string lookup (the obfuscator's class Module), called members only.
// It holds no table and decodes nothing: each method returns its own name followed by its argument,
// e.g. Module.dn<string>(-663340244) returns "dn-663340244".

public static class Module
{
    public static T dl<T>(int id) => Placeholder<T>("dl", id);

    public static T dm<T>(int id) => Placeholder<T>("dm", id);

    public static T dn<T>(int id) => Placeholder<T>("dn", id);

    public static T dp<T>(int id) => Placeholder<T>("dp", id);

    public static T dq<T>(int id) => Placeholder<T>("dq", id);

    public static T dr<T>(int id) => Placeholder<T>("dr", id);

    public static T ds<T>(int id) => Placeholder<T>("ds", id);

    private static T Placeholder<T>(string name, int id)
    {
        return (T)(object)(name + id.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
