// Namespaces that the files import and that hold nothing the program needs.
namespace Assets.Scripts.Components.ArtworkBar { }
namespace Assets.Scripts.Components.GlobalSearch { }
namespace Assets.Scripts.Components.Re { }
namespace Assets.Scripts.Components.VideoScreenHelper { }
namespace Assets.Scripts.Components.VideoScreenHelper.VideoTool { }
namespace Assets.Scripts.Helpers.VideoScreenHelper { }
namespace Assets.Scripts.Models.Backup { }
namespace Valvatro.Api.Common.Filters { }
namespace Valvatro.Api.Common.Requests { }
namespace Assets.Scripts.Controllers.Applications.RemoteControlApp.Events { }
namespace Assets.Scripts.Device { }
namespace Assets.Scripts.Models.Tracking { }
namespace Assets.Scripts.Exceptions { }
namespace Valvatro.Api.Common.Serialization { }
namespace Valvatro.Api.Common.Viewing { }
namespace Assets.Scripts.Models.Buttons { }
namespace Assets.Scripts.Models.ViewModel { }
