using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// The media server's API: JSON over HTTP at http://{Configuration.Ip}:{Configuration.Port}/{route}.
    /// </summary>
    public static class ValvatroClient
    {
        private const int TimeoutMilliseconds = 30000;

        /// <summary>
        /// Calls the route on a thread while the caller's coroutine yields: a GET, or a POST of the
        /// body as JSON. onResult gets the answer read as T (from JSON unless read is given), or null
        /// when the call failed.
        /// </summary>
        private static IEnumerator Request<T>(string route, object body, Action<T> onResult, Func<string, T> read = null) where T : class
        {
            var configuration = ValvatroBusiness.Instance.Configuration;
            string url = string.Format("http://{0}:{1}/{2}", configuration.Ip, configuration.Port, route);
            var headers = new Dictionary<string, string>
            {
                { "ApiKey", AbstractValvatroClient.GetApiKey() },
                { "AuthKey", ValvatroBusiness.Instance.AuthKey.ToString() },
            };
            byte[] data = body == null ? null : Encoding.UTF8.GetBytes(JsonWriter.Serialize(body));
            T result = null;
            var method = new ThreadedMethod(() =>
            {
                try
                {
                    result = (read ?? JsonReader.Deserialize<T>)(new WebRequestHelper().GetStringUtf8(url, headers, data, TimeoutMilliseconds));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Request " + url + " failed: " + e.Message);
                }
            });
            yield return method.WaitThreadOver();
            onResult?.Invoke(result);
        }

        /// <summary>
        /// The folders that the media server lists for a path of its own, or of a share of the host
        /// that it reaches with the credentials given; null when the server cannot be reached.
        /// </summary>
        public static IEnumerator GetFolderRequest(string path, string user, string host, string workgroup, string cryptedPassword, Action<FoldersResult> onResult)
        {
            yield return Request("GetFolder", new { Path = path, User = user, Host = host, Workgroup = workgroup, CryptedPassword = cryptedPassword }, onResult);
        }

        /// <summary>
        /// The collection as CSV.
        /// </summary>
        public static IEnumerator GetCollectionCsv(string collection, Action<string> onResult)
        {
            return Request("Collection/Csv?collection=" + Uri.EscapeDataString(collection ?? string.Empty), null, onResult, csv => csv);
        }

        /// <summary>
        /// The media of that id, with the position to resume it from.
        /// </summary>
        public static IEnumerator GetMedia(Guid mediaId, Action<MediaResult> onResult)
        {
            yield return Request("Media/" + mediaId, null, onResult);
        }

        /// <summary>
        /// The title of the media in that culture, from the media server; null when the server
        /// cannot be reached.
        /// </summary>
        public static IEnumerator GetTitleByItemId(Guid authKey, Guid mediaId, string cultureName, Action<TitleByItemIdResult> onResult)
        {
            yield return Request("TitleByItemId?mediaId=" + mediaId + "&culture=" + Uri.EscapeDataString(cultureName), null, onResult);
        }

        /// <summary>
        /// Keeps the user settings in their file and sends them to the media server.
        /// </summary>
        public static IEnumerator SaveSettings(Action<ErrorCodeResult> onResult)
        {
            ValvatroBusiness.Instance.SaveSettings();
            yield return Request("SaveSettings", ValvatroBusiness.Instance.Settings, onResult);
        }

        /// <summary>
        /// Shares with the media server what was learnt about the bonus videos of the media.
        /// </summary>
        public static IEnumerator SaveYoutubeSearch(Guid authKey, Guid mediaId, YoutubeVideoStatus[] statuses, Action<SaveYoutubeSearchResult> onResult)
        {
            yield return Request("SaveYoutubeSearch?mediaId=" + mediaId, statuses, onResult);
        }

        /// <summary>
        /// Stores on the media server the position to resume the media from.
        /// </summary>
        public static IEnumerator UpdateBookmarkPosition(int bookmarkInSeconds, Guid mediaId, Action<UpdateBookmarkPositionResult> onResult)
        {
            yield return Request("UpdateBookmarkPosition", new { MediaId = mediaId, BookmarkInSeconds = bookmarkInSeconds }, onResult);
        }

        /// <summary>
        /// The bonus video statuses that the players shared for the media in that language.
        /// </summary>
        public static IEnumerator YoutubeStartSearchRequest(Guid authKey, Guid mediaId, string language, Action<YoutubeStartSearchResult> onResult)
        {
            yield return Request("YoutubeStartSearch?mediaId=" + mediaId + "&language=" + Uri.EscapeDataString(language), null, onResult);
        }

        /// <summary>
        /// The main menu of the library.
        /// </summary>
        public static IEnumerator GetMainMenu(Action<Menu> onResult)
        {
            return Request("Menus/Main", null, onResult);
        }

        /// <summary>
        /// A menu of the library with its buttons and their seen states.
        /// </summary>
        public static IEnumerator GetMenu(Guid menuId, Action<Menu> onResult)
        {
            return Request("Menus/" + menuId, null, onResult);
        }

        /// <summary>
        /// Sets the seen state of a button's media; onResult gets the button as the server now has it.
        /// </summary>
        public static IEnumerator SetSeenState(Guid buttonId, SeenState seenState, Action<Button> onResult)
        {
            return Request("SeenState/" + buttonId, new { SeenState = seenState }, onResult);
        }

        /// <summary>
        /// Runs a task of the server (e.g. RefreshMedias); onResult tells whether it was done.
        /// </summary>
        public static IEnumerator StartTask(string taskName, Action<bool> onResult)
        {
            return Request("Tasks/" + taskName, new { }, (ErrorCodeResult r) => onResult(r != null && r.ErrorCode == ErrorCode.EverythingOK));
        }

        /// <summary>
        /// Takes the buttons out of the group (a menu of the custom group code).
        /// </summary>
        public static IEnumerator RemoveFromGroup(Guid groupMenuId, Guid[] buttonIds, Action<ErrorCodeResult> onResult)
        {
            return Request("Groups/" + groupMenuId + "/Remove", new { ButtonIds = buttonIds }, onResult);
        }

        /// <summary>
        /// Gives the group's buttons the picture of a movie of the group, or of its saga.
        /// </summary>
        public static IEnumerator SetGroupPicture(Guid groupMenuId, Guid buttonId, bool fromSaga, Action<ErrorCodeResult> onResult)
        {
            return Request("Groups/" + groupMenuId + "/Picture", new { ButtonId = buttonId, FromSaga = fromSaga }, onResult);
        }

        /// <summary>
        /// The media of a favourite scene with its timers.
        /// </summary>
        public static IEnumerator GetFavouriteScene(Guid sceneId, Action<FavouriteSceneResult> onResult)
        {
            return Request("FavouriteScenes/" + sceneId, null, onResult);
        }

        public static IEnumerator RenameFavouriteScene(Guid sceneId, string name, Action<ErrorCodeResult> onResult)
        {
            return Request("FavouriteScenes/" + sceneId + "/Rename", new { Name = name }, onResult);
        }

        /// <summary>
        /// Identifies the media of the button again; with a title, names it by hand instead.
        /// </summary>
        public static IEnumerator Rescrap(Guid buttonId, string title, Action<ErrorCodeResult> onResult)
        {
            return Request("Rescrap/" + buttonId, new { Title = title }, onResult);
        }

        /// <summary>
        /// The menu of the media that the server could not identify.
        /// </summary>
        public static IEnumerator GetMediaToIdentify(Action<Menu> onResult)
        {
            return Request("ToIdentify", null, onResult);
        }

        /// <summary>
        /// Puts the menu's buttons (categories, modules) back as the library first had them.
        /// </summary>
        public static IEnumerator ResetMenu(Guid menuId, Action<ErrorCodeResult> onResult)
        {
            return Request("ResetMenu/" + menuId, new { }, onResult);
        }

        public static IEnumerator GetModules(Action<ChoicesResult> onResult)
        {
            return Request("Modules", null, onResult);
        }

        public static IEnumerator SetShowcasedModule(Guid buttonId, Action<ErrorCodeResult> onResult)
        {
            return Request("Modules", new { ButtonId = buttonId }, onResult);
        }

        public static IEnumerator GetPictures(Guid buttonId, Action<ChoicesResult> onResult)
        {
            return Request("Pictures/" + buttonId, null, onResult);
        }

        public static IEnumerator SetPicture(Guid buttonId, string picture, Action<ErrorCodeResult> onResult)
        {
            return Request("Pictures/" + buttonId, new { Picture = picture }, onResult);
        }

        public static IEnumerator GetCollections(Action<ChoicesResult> onResult)
        {
            return Request("Collections", null, onResult);
        }

        public static IEnumerator SetCollection(string name, Action<ErrorCodeResult> onResult)
        {
            return Request("Collections", new { Name = name }, onResult);
        }

        public static IEnumerator GetLibraryFigures(Action<LibraryFiguresResult> onResult)
        {
            return Request("Stats", null, onResult);
        }

        /// <summary>
        /// Every menu and media of the library, for offline use.
        /// </summary>
        public static IEnumerator GetLibrary(Action<LibraryResult> onResult)
        {
            return Request("Library", null, onResult);
        }
    }
}
