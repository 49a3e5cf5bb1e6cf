// Stand-in for the player device (settings part): the Android system's start-on-boot flag.
namespace Device
{
    public partial class DevicePlugin
    {
        public bool StartUpOnBoot = false;

        public bool GetStartUpOnBoot()
        {
            return StartUpOnBoot;
        }

        public void SetStartUpOnBoot(bool value)
        {
            StartUpOnBoot = value;
        }
    }
}
