/*
 * Unity component with no members, so adding it attaches no behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.ToolTips
{
    public class TooltipController : MonoBehaviour
    {

    }
}
