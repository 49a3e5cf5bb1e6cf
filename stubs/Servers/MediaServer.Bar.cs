// Stand-in for the maker's media server, contextual bar part: the work the bar's entries ask of the
// server, computed from the library: groups, favourite scenes, pictures, modules, categories,
// collections, library figures, media to identify, and the library as a whole for offline use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    public partial class MediaLibrary
    {
        /// <summary>The collections the server holds; choosing one makes its menus and media the library's.</summary>
        public List<LibraryCollection> Collections = new List<LibraryCollection>();
        public string Collection;
    }

    public class LibraryCollection
    {
        public string Name;
        public List<LibraryMenu> Menus = new List<LibraryMenu>();
        public List<LibraryMedia> Media = new List<LibraryMedia>();
    }

    public partial class LibraryButton
    {
        /// <summary>The pictures the button may take; the saga's picture for a movie in a group.</summary>
        public List<string> Pictures = new List<string>();
        public string SagaPicture;
        /// <summary>True for the module showcased on the main menu.</summary>
        public bool Showcased;
    }

    public partial class LibraryMedia
    {
        /// <summary>True while the scraper has not identified the media.</summary>
        public bool ToIdentify;
        public List<LibraryScene> Scenes = new List<LibraryScene>();
    }

    public class LibraryScene
    {
        public Guid Id;
        public string Name;
        public int BeginInSeconds;
        public int EndInSeconds;
    }

    public partial class MediaServer
    {
        public class BarRequest
        {
            public Guid ButtonId;
            public Guid[] ButtonIds;
            public bool FromSaga;
            public string Name;
            public string Title;
            public string Picture;
        }

        /// <summary>
        /// POST Groups/{groupMenuId}/Remove {ButtonIds}: the buttons leave the group.
        /// POST Groups/{groupMenuId}/Picture {ButtonId, FromSaga}: the group's buttons take the movie's picture, or its saga's.
        /// </summary>
        [Route("Groups")]
        private Reply GroupsRoute(Request request)
        {
            string[] parts = request.Path.Split('/');
            Guid groupId;
            LibraryMenu group = parts.Length == 3 && Guid.TryParse(parts[1], out groupId) ? Library.Menus.FirstOrDefault(m => m.Id == groupId) : null;
            BarRequest body = Read<BarRequest>(request);
            if (group == null || body == null)
            {
                return Result("NotFound");
            }
            if (parts[2] == "Remove")
            {
                return Result(group.Buttons.RemoveAll(b => body.ButtonIds != null && body.ButtonIds.Contains(b.Id)) > 0 ? "NoError" : "NotFound");
            }
            LibraryButton movie = group.Buttons.FirstOrDefault(b => b.Id == body.ButtonId);
            string picture = movie == null ? null : body.FromSaga ? movie.SagaPicture : movie.Icon;
            if (picture == null)
            {
                return Result("NotFound");
            }
            foreach (LibraryButton groupButton in Library.Menus.SelectMany(m => m.Buttons).Where(b => b.MenuId == group.Id))
            {
                groupButton.Icon = picture;
            }
            return Result("NoError");
        }

        /// <summary>
        /// GET FavouriteScenes/{id}: the scene's media and timers. POST FavouriteScenes/{id}/Rename {Name}.
        /// </summary>
        [Route("FavouriteScenes")]
        private Reply FavouriteScenesRoute(Request request)
        {
            string[] parts = request.Path.Split('/');
            Guid id = Guid.Empty;
            LibraryMedia media = parts.Length > 1 && Guid.TryParse(parts[1], out id) ? Library.Media.FirstOrDefault(m => m.Scenes.Any(s => s.Id == id)) : null;
            if (media == null)
            {
                return Result("NotFound");
            }
            LibraryScene scene = media.Scenes.First(s => s.Id == id);
            if (request.Method != "POST")
            {
                return Json(new
                {
                    ErrorCode = "EverythingOK",
                    MediaInfo = new { media.Id, media.Path, media.TvShowName, media.BookmarkVideoPosition },
                    scene.BeginInSeconds,
                    scene.EndInSeconds,
                });
            }
            BarRequest body = Read<BarRequest>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.Name))
            {
                return Result("Failed");
            }
            scene.Name = body.Name.Trim();
            return Result("NoError");
        }

        /// <summary>
        /// POST Rescrap/{buttonId} {Title}: with a title the media is named by hand, else its title is
        /// found again from its file's name; either way it is identified.
        /// </summary>
        [Route("Rescrap")]
        private Reply RescrapRoute(Request request)
        {
            Guid id;
            Guid.TryParse(request.Path.Substring("Rescrap".Length).Trim('/'), out id);
            LibraryButton button = FindButton(id);
            LibraryMedia media = Library.Media.FirstOrDefault(m => m.Id == (button == null ? id : button.MediaId));
            if (media == null)
            {
                return Result("NotFound");
            }
            BarRequest body = Read<BarRequest>(request);
            string title = body != null && !string.IsNullOrWhiteSpace(body.Title)
                ? body.Title.Trim()
                : Path.GetFileNameWithoutExtension(media.Path.Replace('\\', '/')).Replace('.', ' ').Replace('_', ' ').Trim();
            media.ToIdentify = false;
            foreach (string culture in media.Titles.Keys.ToList())
            {
                media.Titles[culture] = title;
            }
            foreach (LibraryButton shown in Library.Menus.SelectMany(m => m.Buttons).Where(b => b.MediaId == media.Id))
            {
                shown.Text = title;
            }
            return Result("NoError");
        }

        /// <summary>
        /// GET ToIdentify: a menu of the media the scraper has not identified.
        /// </summary>
        [Route("ToIdentify")]
        private Reply ToIdentifyRoute(Request request)
        {
            return Json(new
            {
                Id = Guid.Empty,
                Code = "Standard",
                Name = "Standard",
                Buttons = Library.Media.Where(m => m.ToIdentify).Select(m => new
                {
                    m.Id,
                    Text = Path.GetFileName(m.Path.Replace('\\', '/')),
                    Type = "Movie",
                    SeenState = "NotSeen",
                }).ToArray(),
            });
        }

        /// <summary>
        /// POST ResetMenu/{menuId}: the menu's buttons as the library file has them (none showcased).
        /// </summary>
        [Route("ResetMenu")]
        private Reply ResetMenuRoute(Request request)
        {
            Guid id;
            Guid.TryParse(request.Path.Substring("ResetMenu".Length).Trim('/'), out id);
            LibraryMenu menu = Library.Menus.FirstOrDefault(m => m.Id == id);
            LibraryMenu saved = LibraryFile == null ? null : (JsonSerializer.Deserialize<MediaLibrary>(File.ReadAllText(LibraryFile), JsonOptions) ?? new MediaLibrary())
                .Menus.Concat(Library.Collections.SelectMany(c => c.Menus)).FirstOrDefault(m => m.Id == id);
            if (menu == null || saved == null)
            {
                return Result("NotFound");
            }
            menu.Buttons = saved.Buttons;
            return Result("NoError");
        }

        /// <summary>
        /// GET Modules: the modules (buttons of the module menus), the showcased one selected.
        /// POST Modules {ButtonId}: that module is showcased, first of its menu.
        /// </summary>
        [Route("Modules")]
        private Reply ModulesRoute(Request request)
        {
            List<LibraryMenu> menus = Library.Menus.Where(m => m.Name == "ModuleMenu").ToList();
            if (request.Method != "POST")
            {
                List<LibraryButton> modules = menus.SelectMany(m => m.Buttons).ToList();
                return Choices(modules.ToDictionary(b => b.Id.ToString(), b => b.Text), modules.Where(b => b.Showcased).Select(b => b.Id.ToString()).FirstOrDefault());
            }
            BarRequest body = Read<BarRequest>(request);
            LibraryMenu menu = body == null ? null : menus.FirstOrDefault(m => m.Buttons.Any(b => b.Id == body.ButtonId));
            if (menu == null)
            {
                return Result("NotFound");
            }
            foreach (LibraryButton module in menus.SelectMany(m => m.Buttons))
            {
                module.Showcased = module.Id == body.ButtonId;
            }
            menu.Buttons = menu.Buttons.OrderByDescending(b => b.Showcased).ToList();
            return Result("NoError");
        }

        /// <summary>
        /// GET Pictures/{buttonId}: the pictures the button may take, its own selected.
        /// POST Pictures/{buttonId} {Picture}: the button takes one of them.
        /// </summary>
        [Route("Pictures")]
        private Reply PicturesRoute(Request request)
        {
            Guid id;
            Guid.TryParse(request.Path.Substring("Pictures".Length).Trim('/'), out id);
            LibraryButton button = FindButton(id);
            if (button == null)
            {
                return Result("NotFound");
            }
            if (request.Method != "POST")
            {
                return Choices(button.Pictures.Distinct().ToDictionary(p => p, p => Path.GetFileNameWithoutExtension(p)), button.Icon);
            }
            BarRequest body = Read<BarRequest>(request);
            if (body == null || !button.Pictures.Contains(body.Picture))
            {
                return Result("NotFound");
            }
            foreach (LibraryButton shown in Library.Menus.SelectMany(m => m.Buttons).Where(b => b.Id == id))
            {
                shown.Icon = body.Picture;
            }
            return Result("NoError");
        }

        /// <summary>
        /// GET Collections: the collections, the current one selected.
        /// POST Collections {Name}: the chosen collection's menus and media become the library's.
        /// </summary>
        [Route("Collections")]
        private Reply CollectionsRoute(Request request)
        {
            if (request.Method != "POST")
            {
                return Choices(Library.Collections.ToDictionary(c => c.Name, c => c.Name), Library.Collection);
            }
            BarRequest body = Read<BarRequest>(request);
            LibraryCollection collection = body == null ? null : Library.Collections.FirstOrDefault(c => c.Name == body.Name);
            if (collection == null)
            {
                return Result("NotFound");
            }
            Library.Menus = collection.Menus;
            Library.Media = collection.Media;
            Library.Collection = collection.Name;
            return Result("NoError");
        }

        /// <summary>
        /// GET Stats: the library's figures.
        /// </summary>
        [Route("Stats")]
        private Reply StatsRoute(Request request)
        {
            List<LibraryButton> buttons = Library.Menus.SelectMany(m => m.Buttons).GroupBy(b => b.Id).Select(g => g.First()).ToList();
            return Json(new
            {
                ErrorCode = "NoError",
                Figures = new Dictionary<string, int>
                {
                    { "Media", Library.Media.Count },
                    { "Movies", buttons.Count(b => b.Type == "Movie") },
                    { "TvShows", buttons.Count(b => b.Type == "TvShow") },
                    { "Episodes", buttons.Count(b => b.Type == "TvShowEpisode") },
                    { "Seen", buttons.Count(b => b.SeenState == "Seen") },
                    { "ToIdentify", Library.Media.Count(m => m.ToIdentify) },
                },
            });
        }

        /// <summary>
        /// GET Library: every menu with its buttons and every media, for offline use.
        /// </summary>
        [Route("Library")]
        private Reply WholeLibraryRoute(Request request)
        {
            return Json(new
            {
                ErrorCode = "NoError",
                Menus = Library.Menus.Select(m => new { m.Id, Code = m.Code ?? "Standard", Name = m.Name ?? "Standard", Buttons = m.Buttons.Select(ToApiButton).ToArray() }).ToArray(),
                Media = Library.Media.Select(m => new { m.Id, m.Path, m.TvShowName, m.BookmarkVideoPosition }).ToArray(),
            });
        }

        private static Reply Choices(Dictionary<string, string> choices, string selected)
        {
            return Json(new { ErrorCode = "NoError", Choices = choices, Selected = selected });
        }
    }
}
