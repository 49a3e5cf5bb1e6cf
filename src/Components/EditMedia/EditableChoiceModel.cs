using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// One entry of an editable list and the row that shows it.
    /// </summary>
    public class EditableChoiceModel
    {
        public string Value { get; set; }

        public Button Row { get; set; }
    }
}
