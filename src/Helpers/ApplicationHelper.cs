/*
 * Reports whether the code runs inside the Unity Editor, using Application.isEditor.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public static class ApplicationHelper
    {
        public static bool IsRunningInEditor
        {
            get { return Application.isEditor; }
        }
    }
}
