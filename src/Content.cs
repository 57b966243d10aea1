public enum ContentType
{
    Normal,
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
