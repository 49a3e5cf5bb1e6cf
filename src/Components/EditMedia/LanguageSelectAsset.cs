namespace Assets.Scripts.Components.EditMedia
{
    public class LanguageSelectAsset
    {

    }
}
