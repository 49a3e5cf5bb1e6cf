/*
 * Pairs a media id with its probed technical info, which is null when the file could not be read.
 */
using System;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.MediaInfo
{
    public class MediaInfoResultContainer
    {
        public Guid MediaId { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
