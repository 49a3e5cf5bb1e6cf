/*
 * Turns a CustomButton's select and deselect events into showing or hiding a selector image,
 * passes selection on to this component's OnSelected listeners, and lets callers toggle a
 * background image.
 */
using Assets.Scripts.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TopBannerButtonComponent : MonoBehaviour
{
    [SerializeField] private Image _selector;

    [SerializeField] private Image _background;

    [SerializeField] private CustomButton _customButton;

    public Action OnSelected;

    private void Awake()
    {
        // Gives the button an empty click event if it has none.
        if (_customButton.onClick == null)
        {
            _customButton.onClick = new Button.ButtonClickedEvent();
        }

        _customButton.OnSelected += SelectButton();
        _customButton.OnDeselected += DeselectButton();
    }

    private Action SelectButton()
    {
        return () =>
        {
            _selector.enabled = true;
            // Listeners run after the selector is shown, and are skipped when none are subscribed.
            OnSelected?.Invoke();
        };
    }

    private Action DeselectButton()
    {
        return () =>
        {
            _selector.enabled = false;
        };
    }

    private void OnDestroy()
    {
        _customButton.OnSelected -= SelectButton();
        _customButton.OnDeselected -= DeselectButton();
    }

    public void ChangeBackgroundStatus(bool enabled)
    {
        _background.enabled = enabled;
    }
}
