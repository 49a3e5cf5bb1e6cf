/*
 * Plain data holder pairing an API ErrorCode with a LauchWithMenu flag; it has no logic of its
 * own.
 */
using Valvatro.Api.Common;

using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.AnalyseHelpers;
using ErrorCode = Assets.Scripts.API.ErrorCode;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class CheckBlurayOptionAndLaunchMediaResult
    {
        public ErrorCode ErrorCode { get; set; }
        public bool LauchWithMenu { get; set; }
    }
}
