using System;

namespace Assets.Scripts.UI
{
    public class CustomButton : UnityEngine.UI.Button
    {
        public event Action<int> OnClick;

        public event Action OnDeselected;

        public event Action OnSelected;
    }
}
