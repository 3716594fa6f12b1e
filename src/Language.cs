/// <summary>
/// Lists twelve languages, where English is 0 and so the default value.
/// </summary>
public enum Language
{
    English,
    Chinese_simplified,
    Chinese_traditional,
    Japanese,
    Russian,
    Spanish,
    Portuguese,
    German,
    French,
    Polish,
    Korean,
    Italian
}
