namespace Assets.Scripts.Components
{
    public enum WizardEnum
    {
        RemoteDolbyVision1,

        RemoteDolbyVision2,
    }
}
