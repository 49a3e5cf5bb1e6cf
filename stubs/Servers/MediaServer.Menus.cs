// Stand-in for the maker's media server, menus part: the menus of the library file with their
// buttons, the seen states of the buttons (kept in memory) and the server's tasks.
// Library: { "Menus": [ { "Id", "Code", "Name", "Buttons": [ { "Id", "Text", "Type", "MenuId", "SeenState", ... } ] } ] };
// the first menu is the main menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
    public partial class MediaServer
    {
        private readonly Dictionary<string, JsonNode> _seenStates = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The seen state of a button, as the server keeps it ("NotSeen" when never set).
        /// </summary>
        public string GetSeenState(Guid buttonId)
        {
            lock (_seenStates)
            {
                JsonNode state;
                if (_seenStates.TryGetValue(buttonId.ToString(), out state))
                {
                    return state.ToString();
                }
            }
            JsonNode button = FindButton(buttonId.ToString());
            return button?["SeenState"]?.ToString() ?? "NotSeen";
        }

        /// <summary>
        /// menus/main, menus/{id} (GET), buttons/{id}/seenstate (POST {"SeenState"}), tasks/{name} (POST);
        /// null for other routes.
        /// </summary>
        private Reply AnswerMenus(Request request)
        {
            string[] parts = request.Path.Split('/');
            if (parts.Length == 2 && parts[0] == "menus" && request.Method == "GET")
            {
                JsonArray menus = Library["Menus"] as JsonArray;
                JsonNode menu = parts[1] == "main"
                    ? menus?.FirstOrDefault()
                    : menus?.FirstOrDefault(m => SameId(m["Id"], parts[1]));
                return menu == null ? Reply.NotFound() : Json(WithSeenStates(menu.DeepClone()));
            }
            if (parts.Length == 3 && parts[0] == "buttons" && parts[2] == "seenstate" && request.Method == "POST")
            {
                JsonNode button = FindButton(parts[1]);
                JsonNode state = JsonNode.Parse(request.BodyText)?["SeenState"];
                if (button == null || state == null)
                {
                    return Reply.NotFound();
                }
                lock (_seenStates)
                {
                    _seenStates[parts[1]] = state.DeepClone();
                }
                return Json(WithSeenState(button.DeepClone()));
            }
            if (parts.Length == 2 && parts[0] == "tasks" && request.Method == "POST")
            {
                if (parts[1] != "RefreshMedias")
                {
                    return Reply.NotFound();
                }
                // The library is read again from its file.
                ReloadLibrary();
                return Json(new JsonObject { ["ErrorCode"] = "EverythingOK" });
            }
            return null;
        }

        private JsonNode FindButton(string id)
        {
            return (Library["Menus"] as JsonArray ?? new JsonArray())
                .SelectMany(m => m["Buttons"] as JsonArray ?? new JsonArray())
                .FirstOrDefault(b => SameId(b["Id"], id));
        }

        private JsonNode WithSeenStates(JsonNode menu)
        {
            foreach (JsonNode button in menu["Buttons"] as JsonArray ?? new JsonArray())
            {
                WithSeenState(button);
            }
            return menu;
        }

        private JsonNode WithSeenState(JsonNode button)
        {
            lock (_seenStates)
            {
                JsonNode state;
                if (_seenStates.TryGetValue(button["Id"].ToString(), out state))
                {
                    button["SeenState"] = state.DeepClone();
                }
            }
            return button;
        }

        private static bool SameId(JsonNode id, string value)
        {
            Guid a, b;
            return id != null && Guid.TryParse(id.ToString(), out a) && Guid.TryParse(value, out b) && a == b;
        }
    }
}
