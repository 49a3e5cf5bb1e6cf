namespace Assets.Scripts.Business
{
    public abstract class AbstractValvatroClient
    {
        /// <summary>
        /// The key that identifies this client to the player's and the media server's APIs: the device's id.
        /// </summary>
        public static string GetApiKey()
        {
            return ValvatroBusiness.GetDeviceId();
        }
    }
}
