using UnityEngine;

namespace Assets.Scripts.Business
{
    public static class BusinessPath
    {
        /// <summary>
        /// The folder where the application keeps its files.
        /// </summary>
        public static string ValvatroPersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }
    }
}
