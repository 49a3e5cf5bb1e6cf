using UnityEngine;

namespace Assets.Scripts.Components.Service
{
    public class ValvatroService : MonoBehaviour
    {

    }
}
