namespace Assets.Scripts.Components
{
    /// <summary>
    /// Tutorial steps. A remote's two steps are named after the remote model with "1" and "2".
    /// </summary>
    public enum WizardEnum
    {
        RemoteDolbyVision1,

        RemoteDolbyVision2,

        RemoteAmLogic1,

        RemoteAmLogic2,
    }
}
