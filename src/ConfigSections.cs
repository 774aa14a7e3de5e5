using System.Configuration;

/// <summary>
/// The web links of the program (help, terms, register, submit, icons, logo), read from the
/// appSettings of the program's configuration file under the keys Section1 to Section12. Each
/// comes back as a TextPair whose Name is the link; a missing or empty link gives an empty Name,
/// which the callers take as "no such page".
/// </summary>
internal static class ConfigSections
{
    internal static TextPair GetSection1()
    {
        return GetSection(1);
    }

    internal static TextPair GetSection2()
    {
        return GetSection(2);
    }

    internal static TextPair GetSection3()
    {
        return GetSection(3);
    }

    internal static TextPair GetSection4()
    {
        return GetSection(4);
    }

    internal static TextPair GetSection5()
    {
        return GetSection(5);
    }

    internal static TextPair GetSection6()
    {
        return GetSection(6);
    }

    internal static TextPair GetSection7()
    {
        return GetSection(7);
    }

    internal static TextPair GetSection9()
    {
        return GetSection(9);
    }

    internal static TextPair GetSection12()
    {
        return GetSection(12);
    }

    private static TextPair GetSection(int number)
    {
        TextPair pair = new TextPair();
        pair.Value = "Section" + number;
        pair.Name = ConfigurationManager.AppSettings[pair.Value] ?? string.Empty;
        return pair;
    }
}
