/*
 * Checks that clicking an entry on the contextual bar does that entry's work from start to finish.
 * Create builds a main menu whose "Sagas" button opens a group holding Heat and Alien, adds an
 * administrator's bar, and backs each group button with a 16-byte file on a local folder
 * registered as the "nas" share. The helpers drive the shared world through its steps: they open
 * the group, answer popups, type names and wait for notices. Each wait runs engine frames until
 * its condition holds. The tests then check the library, the device and the refreshed menus.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Service;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Servers;
using UnityEngine;
using Valvatro.Api.Common;
using Xunit;

namespace Valvatro.Tests
{
    /// <summary>
    /// A click on a visible entry of the bar does its job through its handler.
    /// </summary>
    public class ContextualBarHandlersTests
    {
        /// <summary>
        /// Set by Create and read by every helper, so each test must call Create before it uses any
        /// helper.
        /// </summary>
        private MenusWorld _world;
        private CrossBarComponent _bar;
        private Menu _main;
        private Menu _group;

        /// <summary>
        /// A main menu with a group "Sagas" holding Heat (a media to identify on the share, with
        /// pictures, a saga picture and a scene) and Alien; an administrator's bar.
        /// </summary>
        private MenusWorld Create(MenuName mainName = MenuName.Standard)
        {
            // The group is built first because the main menu's "Sagas" button refers to its Id.
            _group = MenusWorld.Menu(MenuCode.CustomGroupMenu, MenusWorld.Button("Heat"), MenusWorld.Button("Alien"));
            _main = MenusWorld.Menu(MenuCode.Standard, MenusWorld.Button("Sagas", ButtonType.CustomGroup, _group.Id), MenusWorld.Button("Recent", ButtonType.Folder));
            // The name is set after construction so a test can pass MenuName.ModuleMenu.
            _main.Name = mainName;
            _world = MenusWorld.Create(_main, _group);
            _bar = _world.AddBar();
            var scene = _world.Root.gameObject;
            scene.AddComponent<ValvatroService>();
            scene.AddComponent<RvolutionPlayerHelper>();
            scene.AddComponent<AndroidPlayerPathHelper>();
            // Administrator mode shows the server entries, such as Rescrap and SetPicture, that
            // the rules tests hide in read-only modes.
            ValvatroBusiness.Instance.CurrentBehaviour = ValvatroBehaviourModeEnum.Administrator;

            // The share folder sits beside the library file. The device share and the settings
            // folder both map \\nas\films to it, so a media path like \\nas\films\Heat.1995.mkv
            // can be played from LocalPath("Heat").
            string share = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(_world.LibraryPath), "nas")).FullName;
            TestWorld.Device.NetworkShares.Add(new Device.DevicePlugin.NetworkShare { Host = "nas", Name = "films", LocalFolder = share, UserName = "guest" });
            ValvatroBusiness.Instance.Settings.Folders = new System.Collections.Generic.List<Folder> { new Folder { Host = "nas", Path = "\\\\nas\\films", UserName = "guest", VolumeLabel = "films" } };
            // Menus[1] is the group menu, because MenusWorld.Create received the main menu first
            // and the group second.
            foreach (var button in _world.Media.Library.Menus[1].Buttons)
            {
                File.WriteAllBytes(Path.Combine(share, button.Text + ".1995.mkv"), new byte[16]);
                // Only Heat is marked ToIdentify, so ScrapErrors expects exactly "Heat.1995.mkv".
                var media = new LibraryMedia { Id = Guid.NewGuid(), Path = "\\\\nas\\films\\" + button.Text + ".1995.mkv", ToIdentify = button.Text == "Heat" };
                _world.Media.Library.Media.Add(media);
                button.MediaId = media.Id;
                // Heat gets icon "heat.jpg" and pictures heat.jpg and heat-2.jpg, which is why
                // SetPicture can answer "heat-2".
                button.Icon = button.Text.ToLower() + ".jpg";
                button.SagaPicture = "saga.jpg";
                button.Pictures.AddRange(new[] { button.Icon, button.Text.ToLower() + "-2.jpg" });
            }
            // Media[0] is Heat, added first by the loop. Its 10–20 s scene "Opening" shows as a
            // third entry after Heat and Alien in the group menu.
            _world.Media.Library.Media[0].Scenes.Add(new LibraryScene { Id = Guid.NewGuid(), Name = "Opening", BeginInSeconds = 10, EndInSeconds = 20 });
            return _world;
        }

        /// <summary>
        /// Builds the local file the device reports while playing. For example, "Alien" gives
        /// &lt;library folder&gt;/nas/Alien.1995.mkv.
        /// </summary>
        private string LocalPath(string name)
        {
            return Path.Combine(Path.GetDirectoryName(_world.LibraryPath), "nas", name + ".1995.mkv");
        }

        /// <summary>
        /// Clicks "Sagas", waits for the group menu to be pushed as the second menu, focuses the
        /// named entry and returns the group menu component.
        /// </summary>
        private BaseMenuComponent OpenGroupAndSelect(string text)
        {
            MenusWorld.Click(_world.Open(_main), "Sagas");
            WaitFor(() => _world.Manager.Menus.Count == 2);
            var menu = _world.Manager.LastMenuComponent;
            MenusWorld.Focus(menu, text);
            return menu;
        }

        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Clicks the first popup-grid button whose child Text equals the translated label. Buttons
        /// without a Text are skipped, and First throws if no button matches.
        /// </summary>
        private static void Answer(string label)
        {
            Prefabs.Instance.PopupGrid.GetComponentsInChildren<UnityEngine.UI.Button>()
                .First(b => b.GetComponentInChildren<UnityEngine.UI.Text>()?.text == LocalizationComponent.TranslateText(label)).onClick.Invoke();
        }

        /// <summary>
        /// Waits for the naming popup, types the text and confirms with the OK button.
        /// </summary>
        private static void Name(string text)
        {
            WaitFor(() => Find<SimpleNamer>() != null);
            Find<SimpleNamer>().Input.text = text;
            Answer("Button.Ok");
        }

        /// <summary>
        /// A notice counts once a logged message contains "Notification (" and ends with the
        /// translated key.
        /// </summary>
        private static void WaitForNotice(string key)
        {
            string text = LocalizationComponent.TranslateText(key);
            WaitFor(() => UnityEngine.Debug.Messages.Any(m => m.Contains("Notification (") && m.EndsWith(text)));
        }

        /// <summary>Runs frames while real time passes, until the condition holds (at most 10 s).</summary>
        private static void WaitFor(Func<bool> condition)
        {
            // After 10 s the assertion fails and quotes the last 8 log messages. Each pass
            // advances the engine by 0.1 s and sleeps 1 ms.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "condition not reached: " + string.Join(" | ", UnityEngine.Debug.Messages.TakeLast(8)));
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Each row gives the bar entry, the notice key, the group menu texts expected afterwards,
        /// and the icon expected on the "Sagas" button. For example, Rescrap renames Heat to "Heat
        /// 1995", and MultipleRemoveFromGroup leaves only "Alien". A null icon means the row
        /// expects no icon on "Sagas".
        /// </summary>
        [Theory]
        [InlineData("MultipleRemoveFromGroup", "Bar.RemovedFromGroup", new[] { "Alien" }, null)]
        [InlineData("Rescrap", "Bar.Rescraped", new[] { "Heat 1995", "Alien", "Opening" }, null)]
        [InlineData("SetThisAsGroupPicture", "Bar.PictureChanged", new[] { "Heat", "Alien", "Opening" }, "heat.jpg")]
        [InlineData("SetPictureFromSaga", "Bar.PictureChanged", new[] { "Heat", "Alien", "Opening" }, "saga.jpg")]
        public void ServerWork_ChangesTheLibrary_ThenNotifiesAndRefreshesTheMenu(string entry, string notice, string[] texts, string groupIcon)
        {
            using (Create())
            {
                var menu = OpenGroupAndSelect("Heat");
                MenusWorld.Click(_bar, entry);
                WaitForNotice(notice);
                WaitFor(() => MenusWorld.Texts(menu).SequenceEqual(texts));
                // Menus[0].Buttons[0] is the "Sagas" button of the main menu.
                Assert.Equal(groupIcon, _world.Media.Library.Menus[0].Buttons[0].Icon);
            }
        }

        /// <summary>
        /// ScrapErrors lists only the media marked ToIdentify. Renaming one through RescrapToEmpty
        /// clears the mark and renames its button.
        /// </summary>
        [Fact]
        public void ScrapErrors_ShowTheMediaToIdentify_AndManualScrapNamesIt()
        {
            using (Create())
            {
                _world.Open(_main);
                MenusWorld.Click(_bar, "ScrapErrors");
                WaitFor(() => _world.Manager.Menus.Count == 2);
                Assert.Equal(new[] { "Heat.1995.mkv" }, MenusWorld.Texts(_world.Manager.LastMenuComponent));

                MenusWorld.Focus(_world.Manager.LastMenuComponent, "Heat.1995.mkv");
                MenusWorld.Click(_bar, "RescrapToEmpty");
                Name("Heat (director's cut)");
                WaitForNotice("Bar.Rescraped");
                Assert.False(_world.Media.Library.Media[0].ToIdentify);
                Assert.Equal("Heat (director's cut)", _world.Media.Library.Menus[1].Buttons[0].Text);
            }
        }

        /// <summary>
        /// With random on, only the set of media is checked, because the order is shuffled. With it
        /// off, the group's own order Heat, Alien must be kept.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void PlayGroup_PlaysTheGroupsMedia_LoopedAndShuffledAsTheTogglesSay(bool loop, bool random)
        {
            using (Create())
            {
                var main = _world.Open(_main);
                // Selecting the "Sagas" button makes it the group PlayGroup works on.
                main.Select(main.MenuModel.Buttons[0]);
                _bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "TogglePlayGroupLoop").isOn = loop;
                _bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "TogglePlayGroupRandom").isOn = random;
                MenusWorld.Click(_bar, "PlayGroup");
                WaitFor(() => Find<SynopsisVideoLauncherComponent>() != null);

                var playlist = Find<SynopsisVideoLauncherComponent>().GroupPlaylist;
                Assert.Equal(loop, playlist.IsLooping);
                var texts = playlist.MediasToPlay.Select(b => b.Text).ToArray();
                Assert.Equal(new[] { "Alien", "Heat" }, texts.OrderBy(t => t));
                if (!random)
                {
                    Assert.Equal(new[] { "Heat", "Alien" }, texts);
                }
                // Playback must start on the first playlist entry. StopVideo then ends it so the
                // test can close.
                WaitFor(() => TestWorld.Device.PlayingPath == LocalPath(texts[0]));
                TestWorld.Device.StopVideo(100);
            }
        }

        /// <summary>
        /// With every MediaId cleared, a looped group has nothing to play. The launcher must
        /// appear, then remove itself without starting a video rather than loop forever.
        /// </summary>
        [Fact]
        public void PlayGroup_Looped_EndsWhenNoneOfItsButtonsShowsAMedia()
        {
            using (Create())
            {
                foreach (var button in _world.Media.Library.Menus[1].Buttons)
                    button.MediaId = Guid.Empty;
                var main = _world.Open(_main);
                main.Select(main.MenuModel.Buttons[0]);
                _bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "TogglePlayGroupLoop").isOn = true;
                MenusWorld.Click(_bar, "PlayGroup");
                WaitFor(() => Find<SynopsisVideoLauncherComponent>() != null);
                WaitFor(() => Find<SynopsisVideoLauncherComponent>() == null);
                Assert.Null(TestWorld.Device.PlayingPath);
            }
        }

        [Fact]
        public void Play_TheSelectedMedia_ThenAFavouriteSceneBetweenItsTimers_WhichIsRenamed()
        {
            using (Create())
            {
                var menu = OpenGroupAndSelect("Alien");
                // Automatic seen state must be on before playing, so that finishing Alien marks
                // its button Seen.
                ValvatroBusiness.Instance.Settings.SeenStateAuto = true;
                MenusWorld.Click(_bar, "PlayMedia");
                WaitFor(() => TestWorld.Device.PlayingPath == LocalPath("Alien"));
                var alien = _world.Media.Library.Media[1];
                // A bookmark is set before FinishVideo so the test can check that finishing resets
                // it to 0.
                alien.BookmarkVideoPosition = 100;
                TestWorld.Device.FinishVideo();
                WaitFor(() => Find<SynopsisVideoLauncherComponent>() == null);
                Assert.Equal("Seen", _world.Media.GetSeenState(_group.Buttons[1].Id));
                Assert.Equal(0, alien.BookmarkVideoPosition);

                MenusWorld.Focus(menu, "Opening");
                MenusWorld.Click(_bar, "PlayFavouriteScene");
                WaitFor(() => TestWorld.Device.PlayingPath == LocalPath("Heat"));
                // A favourite scene launches Heat's file with the scene's begin and end seconds,
                // as "path|10|20".
                Assert.Equal(LocalPath("Heat") + "|10|20", TestWorld.Device.Launches.Last());
                TestWorld.Device.FinishVideo();

                MenusWorld.Click(_bar, "RenameFavouriteScene");
                Name("Chase");
                WaitForNotice("Bar.Renamed");
                Assert.Equal("Chase", _world.Media.Library.Media[0].Scenes[0].Name);
                WaitFor(() => MenusWorld.Texts(menu).Last() == "Chase");
            }
        }

        /// <summary>
        /// 10200 s is 170 min, shown as "2:50". Only Heat has a release date, so Alien's synopsis
        /// has an empty year and no "·" separator.
        /// </summary>
        [Fact]
        public void Synopsis_ShowsYearAndDuration_PlaysThroughItsLauncher_AndBackGivesTheMenuBack()
        {
            using (Create())
            {
                _world.Media.Library.Media[0].ReleaseDate = new DateTime(1995, 12, 15).Ticks;
                _world.Media.Library.Media.ForEach(m => m.Duration = 10200);
                var menu = OpenGroupAndSelect("Heat");
                string[] Synopsis() => Find<SynopsisComponent>().GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
                MenusWorld.Click(menu, "Heat");
                Assert.Equal(new[] { "Heat", "1995", "·", "2:50" }, Synopsis());
                Assert.True(_bar.Context.IsSynopsis);
                // Switching the toggle off must reach the animated background manager at once.
                _bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "ToggleIsAnimatedBackgroundEnabled").isOn = false;
                Assert.False(ValvatroController.Instance.AnimatedBackgroundManager.IsEnabled);
                MenusWorld.Click(_bar, "PlayMedia");
                WaitFor(() => TestWorld.Device.PlayingPath == LocalPath("Heat"));
                Assert.NotNull(Find<SynopsisVideoLauncherComponent>().transform.parent.GetComponent<SynopsisComponent>());
                TestWorld.Device.StopVideo(100);
                WaitFor(() => Find<SynopsisVideoLauncherComponent>() == null);
                // Escape must close the synopsis alone, leaving both menus open and the bar's
                // synopsis flag cleared.
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.RunFrames(0.2f);
                Assert.Null(Find<SynopsisComponent>());
                Assert.False(_bar.Context.IsSynopsis);
                Assert.Equal(2, _world.Manager.Menus.Count);
                MenusWorld.Click(menu, "Alien");
                Assert.Equal(new[] { "Alien", "", "2:50" }, Synopsis());
            }
        }

        [Fact]
        public void Views_ChangeThePicture_TheSortMethod_AndShowTheRemoteHelper()
        {
            using (Create())
            {
                var menu = OpenGroupAndSelect("Heat");
                MenusWorld.Click(_bar, "SetPicture");
                // SetPicture offers the button's pictures in a popup. Choosing "heat-2" changes
                // the library icon first, then the shown button once the menu refreshes.
                WaitFor(() => GameObject.Find("Popup") != null);
                Answer("heat-2");
                WaitForNotice("Bar.PictureChanged");
                Assert.Equal("heat-2.jpg", _world.Media.Library.Menus[1].Buttons[0].Icon);
                WaitFor(() => menu.MenuModel.Buttons[0].Icon == "heat-2.jpg");

                // Choosing "Sort.Name" sets the menu's SortMethod to "Name" and orders Alien
                // before Heat, with the scene still last.
                MenusWorld.Click(_bar, "Sort");
                Answer("Sort.Name");
                Assert.Equal("Name", menu.SortMethod);
                Assert.Equal(new[] { "Alien", "Heat", "Opening" }, MenusWorld.Texts(menu));

                MenusWorld.Click(_bar, "RemoteHelper");
                WaitFor(() => Find<WizardComponent>() != null);
            }
        }

        [Fact]
        public void Modules_OneIsShowcased_ThenTheyAreReset()
        {
            // Only a menu named ModuleMenu offers the module entries. Showcasing "Recent" moves it
            // first, and resetting restores the order and clears every Showcased flag.
            using (Create(MenuName.ModuleMenu))
            {
                var main = _world.Open(_main);
                MenusWorld.Click(_bar, "SelectShowcasedModule");
                WaitFor(() => GameObject.Find("Popup") != null);
                Answer("Recent");
                WaitFor(() => MenusWorld.Texts(main).SequenceEqual(new[] { "Recent", "Sagas" }));
                Assert.True(_world.Media.Library.Menus[0].Buttons[0].Showcased);

                MenusWorld.Click(_bar, "ResetModules");
                WaitFor(() => MenusWorld.Texts(main).SequenceEqual(new[] { "Sagas", "Recent" }));
                Assert.DoesNotContain(_world.Media.Library.Menus[0].Buttons, b => b.Showcased);
            }
        }

        [Fact]
        public void FiguresAndSubscription_AreShownInTheQuestionPopup_TheSubscriptionAnUnpaidTrial()
        {
            using (Create())
            {
                // The cloud address points at a CloudServer and the user is in trial mode, so the
                // subscription text describes a trial.
                ValvatroBusiness.Instance.Configuration.CloudUrl = new CloudServer(_world.Server).Url;
                ValvatroBusiness.Instance.IsCurrentUserInTrialMode = true;
                _world.Open(_main);

                MenusWorld.Click(_bar, "ValvatroNasStats");
                // Two media are in the library, so the figures must include a "Movies: 2" line.
                Assert.Contains(LocalizationComponent.TranslateText("Bar.Figure.Movies") + ": 2\n", PopupContent());
                Answer("Button.Ok");
                // One frame lets the first popup close before the second is opened.
                EngineHost.RunFrame(0.1f);

                MenusWorld.Click(_bar, "ShowSubscription");
                // The expected text fills the translated key with today's date plus
                // CloudServer.TrialDays in short date form, followed by the number of days.
                Assert.Equal(LocalizationComponent.TranslateText("Bar.SubscriptionTrial", DateTime.Now.AddDays(CloudServer.TrialDays).ToString("d"), CloudServer.TrialDays), PopupContent());
            }
        }

        /// <summary>
        /// Waits for the question popup and returns the text of its child named "Content". Single
        /// throws unless exactly one child has that name.
        /// </summary>
        private static string PopupContent()
        {
            WaitFor(() => Find<SimpleFlexibleQuestionPopupComponent>() != null);
            return Find<SimpleFlexibleQuestionPopupComponent>().GetComponentsInChildren<UnityEngine.UI.Text>().Single(t => t.name == "Content").text;
        }

        [Fact]
        public void OfflineBackup_SavesTheLibrary_ThenGoesOffline()
        {
            using (Create())
            {
                _world.Open(_main);
                MenusWorld.Click(_bar, "OfflineBackup");
                WaitForNotice("Bar.OfflineBackupDone");
                // The backup file in the persistent data folder must hold both a media file name
                // and a menu text.
                string saved = File.ReadAllText(Path.Combine(BusinessPath.ValvatroPersistentDataPath, AbstractContextualBarComponent.OfflineLibraryFileName));
                Assert.True(saved.Contains("Heat.1995.mkv") && saved.Contains("Sagas"));
                Assert.DoesNotContain(Assets.Scripts.Business.CrossBarEnums.MenuBarItemsEnum.OfflineBackup, _bar.ShownItems);
                // Resetting the business reloads its state, so IsOffline being true shows that
                // going offline was saved, not only set in memory.
                ValvatroBusiness.Reset();
                Assert.True(ValvatroBusiness.Instance.Configuration.IsOffline);
            }
        }

        [Fact]
        public void SwitchCollection_StartsTheApplicationAgainOnTheChosenCollection()
        {
            using (Create())
            {
                // The update address is saved to the configuration before the switch.
                ValvatroBusiness.Instance.Configuration.UpdateUrl = new UpdateChannel(_world.Server).Url;
                ValvatroBusiness.Instance.SaveConfiguration();
                // The admin-or-tester flag is required for SwitchCollection to be shown, as the
                // rules tests check.
                ValvatroBusiness.Instance.IsCurrentUserAdminOrTester = true;
                var library = _world.Media.Library;
                // "Films" reuses the current menus and media, while "Concerts" has one menu with a
                // single "Live" button. The menu showing "Live" afterwards proves the application
                // started again on the chosen collection.
                library.Collections.Add(new LibraryCollection { Name = "Films", Menus = library.Menus, Media = library.Media });
                library.Collections.Add(new LibraryCollection { Name = "Concerts", Menus = { new LibraryMenu { Buttons = { new LibraryButton { Text = "Live" } } } } });
                _world.Open(_main);

                MenusWorld.Click(_bar, "SwitchCollection");
                WaitFor(() => GameObject.Find("Popup") != null);
                Answer("Concerts");
                WaitFor(() => _world.Manager.LastMenuComponent != null && MenusWorld.Texts(_world.Manager.LastMenuComponent).SequenceEqual(new[] { "Live" }));
                Assert.Equal("Concerts", ValvatroBusiness.Instance.Collection);
                Assert.Equal("Concerts", library.Collection);
            }
        }
    }
}
