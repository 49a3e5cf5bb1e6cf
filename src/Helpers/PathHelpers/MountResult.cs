/*
 * Carries a mount outcome (error code and mounted path) plus an optional OnDispose action that
 * Dispose runs.
 */
using System;

namespace Assets.Scripts.Helpers.PathHelpers
{
    public class MountResult : IDisposable
    {
        public Action OnDispose;

        public MountErrorCode MountErrorCode { get; set; }
        public string MountedPath { get; set; }

        public void Dispose()
        {
            if (OnDispose != null)
                OnDispose();
        }

        public void CopyFrom(MountResult mounthResult)
        {
            // CopyFrom takes over the source's OnDispose and clears it there so it runs once; a
            // null source only sets Failed, keeping path and action.
            if (mounthResult == null)
            {
                MountErrorCode = MountErrorCode.Failed;
                return;
            }
            MountErrorCode = mounthResult.MountErrorCode;
            MountedPath = mounthResult.MountedPath;
            OnDispose = mounthResult.OnDispose;
            mounthResult.OnDispose = null;
        }
    }
}
