// Stand-in for the maker's media server, menus part: the menus of the library with their buttons, the
// seen states of the buttons (from the library, then kept in memory) and the server's tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    public partial class LibraryButton
    {
        /// <summary>"NotSeen", "InProgress" or "Seen"; null counts as "NotSeen".</summary>
        public string SeenState;
    }

    public partial class MediaServer
    {
        /// <summary>
        /// The library file, read again by the RefreshMedias task (when set).
        /// </summary>
        public string LibraryFile { get; set; }

        /// <summary>
        /// The seen state of a button as the server keeps it.
        /// </summary>
        public string GetSeenState(Guid buttonId)
        {
            LibraryButton button = FindButton(buttonId);
            return button == null ? null : button.SeenState ?? "NotSeen";
        }

        /// <summary>
        /// Menus/Main (the first menu of the library) and Menus/{id}, with the favourite scenes of its media.
        /// </summary>
        [Route("Menus")]
        private Reply GetMenu(Request request)
        {
            string id = request.Path.Substring("Menus".Length).Trim('/');
            Guid menuId;
            LibraryMenu menu = id.Equals("Main", StringComparison.OrdinalIgnoreCase)
                ? Library.Menus.FirstOrDefault()
                : Guid.TryParse(id, out menuId) ? Library.Menus.FirstOrDefault(m => m.Id == menuId) : null;
            if (menu == null)
            {
                return Reply.NotFound();
            }
            return Json(new
            {
                menu.Id,
                Code = menu.Code ?? "Standard",
                Name = menu.Name ?? "Standard",
                Buttons = menu.Buttons.Select(ToApiButton).ToArray(),
                FavouriteScenes = Library.Media.Where(m => menu.Buttons.Any(b => b.MediaId == m.Id)).SelectMany(m => m.Scenes).Select(s => new { s.Id, Text = s.Name }).ToArray(),
            });
        }

        /// <summary>
        /// SeenState/{buttonId}, POST {"SeenState": ...}: the button as it now is.
        /// </summary>
        [Route("SeenState")]
        private Reply SetSeenState(Request request)
        {
            Guid buttonId;
            LibraryButton button = Guid.TryParse(request.Path.Substring("SeenState".Length).Trim('/'), out buttonId) ? FindButton(buttonId) : null;
            Dictionary<string, JsonElement> body = request.Method == "POST" ? Read<Dictionary<string, JsonElement>>(request) : null;
            JsonElement state;
            if (button == null || body == null || !body.TryGetValue("SeenState", out state) || state.ValueKind != JsonValueKind.String)
            {
                return Reply.NotFound();
            }
            button.SeenState = state.GetString();
            return Json(ToApiButton(button));
        }

        /// <summary>
        /// Tasks/RefreshMedias: the library is read again from its file; the seen states are kept.
        /// </summary>
        [Route("Tasks/RefreshMedias")]
        private Reply RefreshMedias(Request request)
        {
            if (LibraryFile == null)
            {
                return Result("Failed");
            }
            Dictionary<Guid, string> seen = Library.Menus.SelectMany(m => m.Buttons).Where(b => b.SeenState != null)
                .GroupBy(b => b.Id).ToDictionary(g => g.Key, g => g.First().SeenState);
            Library = JsonSerializer.Deserialize<MediaLibrary>(File.ReadAllText(LibraryFile), JsonOptions) ?? new MediaLibrary();
            foreach (LibraryButton button in Library.Menus.SelectMany(m => m.Buttons).Where(b => seen.ContainsKey(b.Id)))
            {
                button.SeenState = seen[button.Id];
            }
            return Result("EverythingOK");
        }

        private LibraryButton FindButton(Guid id)
        {
            return Library.Menus.SelectMany(m => m.Buttons).FirstOrDefault(b => b.Id == id);
        }

        private object ToApiButton(LibraryButton button)
        {
            LibraryMedia media = Library.Media.FirstOrDefault(m => m.Id == button.MediaId);
            return new
            {
                button.Id,
                button.Text,
                Type = button.Type ?? "Folder",
                button.Icon,
                MenuId = button.MenuId ?? Guid.Empty,
                SeenState = button.SeenState ?? "NotSeen",
                ReleaseDate = media?.ReleaseDate,
                Rating100 = media?.Rating100 ?? 0,
                Duration = media?.Duration,
            };
        }
    }
}
