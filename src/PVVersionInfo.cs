using System.Globalization;

/// <summary>
/// The build's version, taken from the assembly (the project's Version property).
/// </summary>
public static class PVVersionInfo
{
    /// <summary>
    /// Major.minor as a float, e.g. 1.0 gives 1.0f and 1.2 gives 1.2f.
    /// </summary>
    public static float GetVersionNumber()
    {
        System.Version v = typeof(PVVersionInfo).Assembly.GetName().Version;
        return float.Parse(v.Major + "." + v.Minor, CultureInfo.InvariantCulture);
    }
}
