namespace Assets.Scripts.Components.EditMedia
{
    public class EditableChoiceModel
    {

    }
}
