/*
 * Where a shared folder comes from: external, external from Gtk, or local storage.
 */
namespace Assets.Scripts.Components.FolderMobile
{
    public enum FolderShareType
    {
        External,

        ExternalFromGtk,

        LocalStorage,
    }
}
