namespace Assets.Scripts.Components.Search
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ResultTabComponent : MonoBehaviour
    {
        /// <summary>
        /// Text of the tab header.
        /// </summary>
        public Text HeaderValue;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
