namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// The languages a language picker offers, as upper-case two-letter codes.
    /// </summary>
    public class LanguageSelectAsset
    {
        public string[] Languages = { "EN", "FR", "DE", "ES", "IT", "NL", "PT", "DA", "SV", "NO", "FI", "PL", "RU", "JA", "ZH", "KO", "AR" };
    }
}
