/*
 * Keys for the contextual bar's entries; CrossBarComponent maps each value to its option object,
 * and each created entry's GameObject is named with the value's ToString, so renaming a value
 * renames its object.
 */
namespace Assets.Scripts.Business.CrossBarEnums
{
    /// <summary>
    /// One entry of the contextual bar per option class, in the order the bar shows them.
    /// </summary>
    public enum MenuBarItemsEnum
    {
        PlayMedia,
        PlayGroup,
        PlayFavouriteScene,
        TogglePlayGroupLoop,
        TogglePlayGroupRandom,
        RenameFavouriteScene,
        SeenButton,
        OngoingButton,
        MultipleSetStateAsSeenOperation,
        MultipleSetStateAsUnseenOperation,
        MultipleRemoveFromGroup,
        SeenFilter,
        OngoingFilter,
        Sort,
        Search,
        ShowYoutubeBonus,
        Rescrap,
        RescrapToEmpty,
        SetPicture,
        SetPictureFromSaga,
        SetThisAsGroupPicture,
        ResetCategories,
        ResetModules,
        SelectShowcasedModule,
        /// <summary>
        /// A separate type from the ScrapErrors kind in MenuBarItemTypes, though both carry the
        /// same name.
        /// </summary>
        ScrapErrors,
        ToggleAutoUseFourCC,
        ToggleIsAnimatedBackgroundEnabled,
        SwitchCollection,
        ValvatroNasStats,
        OfflineBackup,
        ShowSubscription,
        NotificationsCenter,
        RestrictMode,
        OverscanConfigurator,
        RemoteHelper,
        Settings,
    }
}
