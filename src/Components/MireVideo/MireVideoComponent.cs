/*
 * Builds a catalogue of video, image and folder entries from remote XML index files and shows it
 * as menus. Init fetches the whole tree up front, one index per folder, then starts a coroutine
 * that shows the root folder. ShowFolder and ShowImage look entries up by id in that tree, and
 * _path tracks the folder on screen for IsOnMainMenu and SetPathToParent. Images go to the
 * firmware bridge, and when focus returns afterwards the last menu fades back in. Helpers also
 * check the MireVideo folder under the persistent data path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Scripts.Business;
using Assets.Scripts.Business.MireVideo;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.MediaInfo;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Assets.Scripts.UI;
using Valvatro.Api.Common;
using UnityEngine;
using ButtonType = Valvatro.Api.Common.ButtonType;
using Menu = Valvatro.Api.Common.Menu;
using Scene = Assets.Scripts.UI.Scene;

namespace Assets.Scripts.Components.MireVideo
{
    public partial class MireVideoComponent : MonoBehaviour
    {
        /// <summary>
        /// Read again on every use, so a change to the configured media storage URL applies to
        /// later requests.
        /// </summary>
        private static string _prefix => ValvatroBusiness.Instance.Configuration.MediaStorageUrl;
        
        private string _path;
        private MireVideoElement _rootElement;
        private bool _applicationFocusLost;
        
        //technical info
        private MediaInfoResultContainer _lastMediaInfoResult;
        private bool _isLastMediaInfoProcessTerminated;
        private Guid _lastMediaId;


        /// <summary>
        /// Loading is synchronous and blocks until every index has been fetched or has failed.
        /// </summary>
        public void Init()
        {
            _path = "mire/";
            RetrieveMireVideoContentStarter();
            ShowMainMenu();
        }

        public Sprite GetSprite(string name)
        {
            // Undoes the prefix that ShowFolder adds to icons: a child icon x becomes the button
            // icon component/MireVideo/x and is loaded from Sprites/MireVideo/x.
            name = name.Replace("component/MireVideo/", "");
            return Resources.Load<Sprite>("Sprites/MireVideo/" + name);
        }

        private void RetrieveMireVideoContentStarter()
        {
            // The root is never shown as a button itself; its Path matches the one Init sets.
            _rootElement = new MireVideoElement()
            {
                Id = Guid.NewGuid(),
                Children = new MireVideoList(),
                DisplayName = "osef",
                Name = "Root",
                Type = ButtonType.Folder,
                Path = "mire/"
            };
            
            RetrieveMireVideoContentRecursively(_rootElement);
        }
        
        public static void RetrieveMireVideoContentRecursively(MireVideoElement mireVideoElement)
        {
            // For the root this gives the prefix followed by mire/index.xml, so the prefix has to
            // end with a separator, since none is added here.
            string url = String.Format("{0}{1}index.xml", _prefix, mireVideoElement.Path);
            XmlDocument xmDoc = new XmlDocument();
            try
            {
                string result = new WebRequestHelper().GetStringUtf8(url, null, null, 30000);

                // With no resolver, DTDs and external entities referenced by the index are not
                // fetched.
                xmDoc.XmlResolver = null;
                xmDoc.LoadXml(result);
            }
            catch (Exception e)
            {
                // A folder whose index cannot be read stays empty; the rest of the catalogue is kept.
                Debug.LogError(e.Message);
                return;
            }

            // Every child element of root is visited, but only those with a name attribute are
            // kept.
            XmlNodeList nodeList = xmDoc.SelectNodes("/root/*");

            foreach (XmlNode xn in nodeList)
            {
                if (xn.Attributes["name"] != null)
                {
                    var element = GenerateMireVideoElementFromXNode(mireVideoElement, xn);
                    mireVideoElement.Children.Add(element);
                
                    // Recursion is depth-first and goes only into folders, so each nested folder
                    // adds one more blocking request.
                    if (element.Type == ButtonType.Folder)
                    {
                        RetrieveMireVideoContentRecursively(element);
                    }
                }
            }
        }
        
        private static MireVideoElement GenerateMireVideoElementFromXNode(MireVideoElement mireVideoElement, XmlNode xn)
        {
            string videoName = xn.Attributes["name"].Value;
            string displayName = xn.Attributes["displayName"]?.Value;
            string icon = xn.Attributes["icon"]?.Value;

            string xmlNodeName = xn.Name;

            // The node name picks the type: folder gives Folder, video gives List, and any other
            // name gives Image. Ids are new on every load, so ids from an earlier load will not
            // match.
            MireVideoElement element = new MireVideoElement()
            {
                Id = Guid.NewGuid(),
                Name = videoName,
                DisplayName = !string.IsNullOrEmpty(displayName) ? LocalizationComponent.TranslateText(displayName) : videoName,
                Icon = icon,
                Type = xmlNodeName == "folder" ? ButtonType.Folder : (xmlNodeName == "video" ? ButtonType.List : ButtonType.Image),
                Children = new MireVideoList(),
                Path = mireVideoElement.Path + videoName,
            };

            // Folders get a trailing slash so their children's paths can append directly: a folder
            // a under mire/ becomes mire/a/, and a file b inside it becomes mire/a/b.
            if (element.Type == ButtonType.Folder)
            {
                element.Path += "/";
            }

            return element;
        }
        
        private void ShowMainMenu()
        {
            StartCoroutine(ShowFolder(_rootElement.Id));
        }

        public IEnumerator ShowFolder(Guid elementId)
        {
            var element = GetElementBasedOnPath(elementId);

            _path = element.Path;

            var buttons = new List<Valvatro.Api.Common.Button>();

            foreach (var child in element.Children)
            {
                var button = new Valvatro.Api.Common.Button()
                {
                    Id = child.Id,
                    Text = child.DisplayName,
                    Type = child.Type,
                    Icon = "component/MireVideo/" + child.Icon
                };
                
                buttons.Add(button);

                // One button is built per frame, so a folder with n children takes n frames before
                // its menu appears.
                yield return null;
            }

            var menu = new Valvatro.Api.Common.Menu()
            {
                Id = Guid.NewGuid(),
                Buttons = buttons.ToArray(),
                Code = MenuCode.MireVideo
            };

            MenuManagerComponent.Instance.ShowMireVideoFolderMenu(menu);
        }
        
        private MireVideoElement GetElementBasedOnPath(Guid elementId)
        {
            return RecursiveGetElementBasedOnPath(elementId, _rootElement);
        }

        /// <summary>
        /// Depth-first search over the tree; it returns null when no element has the id.
        /// </summary>
        private MireVideoElement RecursiveGetElementBasedOnPath(Guid elementId, MireVideoElement elementSource)
        {
            if (elementSource.Id == elementId)
            {
                return elementSource;
            }

            foreach (var child in elementSource.Children)
            {
                var mireVideoElement = RecursiveGetElementBasedOnPath(elementId, child);
                
                if (mireVideoElement != null)
                {
                    return mireVideoElement;
                }
            }
            
            return null;
        }

        public void ShowImage( Guid elementId)
        {
            var element = GetElementBasedOnPath(elementId);
            // Set before the hand-off so that the next gain of focus restores the menu.
            _applicationFocusLost = true;
            
            var pluginBridge =
                new ValvatroPluginFirmwareBridge();

            pluginBridge.ShowImage(Path.Combine(_prefix, element.Path));
        }

        private void TechnicalInfoUpdate(MediaInfoResultContainer result)
        {
            // Results for any media other than the last one requested are dropped, so a late reply
            // cannot overwrite a newer one.
            if (result.MediaId != _lastMediaId)
            {
                return;
            }

            _lastMediaInfoResult = result;
            _isLastMediaInfoProcessTerminated = true;
        }

        private void OnApplicationFocus(bool focus)
        {
            // Acts only when focus returns after ShowImage; clearing the flag makes later focus
            // changes do nothing.
            if (focus && _applicationFocusLost)
            {
                if (DirectOutputHelper.IsEnabled())
                {
                    DirectOutputHelper.SetTVSystemBack();
                }
                
                MenuManagerComponent.Instance.FadeInLastMenu();
                _applicationFocusLost = false;
            }
        }

        public bool IsOnMainMenu()
        {
            // The root path mire/ has one segment and counts as the main menu; mire/a/ has two and
            // does not.
            return _path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length == 1;
        }

        public void SetPathToParent()
        {
            // Drops the last segment and rebuilds the path with forward slashes: mire/a/b/ becomes
            // mire/a/, mire/ becomes an empty string, and any backslashes become slashes.
            var strings = _path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            string result = "";
            for (int i = 0; i < strings.Length - 1; i++)
            {
                result = result + strings[i] + "/";
            }
            
            _path = result;
        }

        public void CreateMireVideoFolderOnPlayerIfNeeded()
        {
            string mireVideoFolder = Path.Combine(BusinessPath.ValvatroPersistentDataPath, "MireVideo");

            if (!Directory.Exists(mireVideoFolder))
            {
                Directory.CreateDirectory(mireVideoFolder);
            }
        }

        /// <summary>
        /// Check if video is on storage AND if file length is over 1 kilo byte.
        /// </summary>
        /// <param name="filename">Filename of the potential media.</param>
        /// <returns>File is present on the storage</returns>
        public bool IsVideoOnLocalStorage(string filename)
        {
            // Makes sure the folder exists even when the call only checks for a file.
            CreateMireVideoFolderOnPlayerIfNeeded();
            
            string filePath = Path.Combine(Path.Combine(BusinessPath.ValvatroPersistentDataPath, "MireVideo"), filename);

            // A file of exactly 1024 bytes counts as absent, while 1025 bytes counts as present.
            return File.Exists(filePath) && new FileInfo(filePath).Length > 1024;
        }

        public static string GetPrefix()
        {
            // Lets code without an instance build URLs with the same storage prefix.
            return _prefix;
        }
    }
}
