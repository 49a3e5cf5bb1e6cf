using System;
using UnityEngine;
using Assets.Scripts.Helpers.UpdateHelpers;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.Update
{
    public class UpdaterViewComponent : MonoBehaviour
    {
        public void StartUpdateDownload(VersionInfo version, UpdateHelper updateHelper)
        {
            throw new NotImplementedException();
        }
    }
}
