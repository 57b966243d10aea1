/// <summary>
/// Two enums, content kinds and game endings; Ending's default value is None.
/// </summary>
public enum ContentType
{
    Post,
    Viral,
    Brainrot
}

public enum Ending
{
    None,
    Bankruptcy,
    AudienceLost,
    BrainrotApocalypse,
    IPO
}
