/*
 * A node of a video tree: identity, names, path, icon and button type, with its child nodes held
 * in Children.
 */
using System;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MireVideo
{
    public class MireVideoElement
    {
        public MireVideoList Children { get; set; }

        public string DisplayName { get; set; }

        public string Icon { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public ButtonType Type { get; set; }
    }
}
