using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.Menu
{
    public class MenuManagerComponent : MonoBehaviour
    {
        public static MenuManagerComponent Instance { get; private set; }

        public void FadeInLastMenu()
        {
            throw new NotImplementedException();
        }

        public IEnumerator FadeOutLastMenu(bool flag)
        {
            throw new NotImplementedException();
        }

        public void LaunchNextEpisode(Valvatro.Api.Common.Button episode)
        {
            throw new NotImplementedException();
        }

        public IEnumerator LoadMenu(Valvatro.Api.Common.Menu menu, MenuType menuType)
        {
            throw new NotImplementedException();
        }

        public IEnumerator ShowBonusMenu(Valvatro.Api.Common.Menu menu)
        {
            throw new NotImplementedException();
        }

        public void ShowMireVideoFolderMenu(Valvatro.Api.Common.Menu menu)
        {
            throw new NotImplementedException();
        }

        public bool IsCurrentMenuIsMainMenu { get; set; }

        public BaseMenuComponent LastMenuComponent { get; set; }

        public List<BaseMenuComponent> Menus { get; set; }
    }
}
