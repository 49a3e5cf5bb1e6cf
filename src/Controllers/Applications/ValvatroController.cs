using System;
using System.Collections;
using UnityEngine;
using Valvatro.Api.Common;

namespace Assets.Scripts.Controllers.Applications
{
    public class ValvatroController : AbstractApplicationController
    {
        public static ValvatroController Instance { get; private set; }

        public IEnumerator ChangeSeenStateCoroutine(Valvatro.Api.Common.Button button, SeenState seenState)
        {
            throw new NotImplementedException();
        }

        public void SendCollectionCsv()
        {
            throw new NotImplementedException();
        }

        public void StartTask(TaskType taskType)
        {
            throw new NotImplementedException();
        }

        public AnimatedBackgroundManager AnimatedBackgroundManager { get; set; }

        public MonoBehaviour BackgroundManager { get; set; }

        public Transform ForegroundSection { get; set; }

        public VirtualRemote VirtualRemote { get; set; }
    }
}
