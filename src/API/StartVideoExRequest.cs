/*
 * Request data for starting a video: credentials, the media and its collection, the database path
 * and folder, and the host's IP and port.
 */
using System;
using Valvatro.Api.Common;

namespace Assets.Scripts.API
{
    public class StartVideoExRequest
    {
        public string ApiKey { get; set; }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public string DatabasePath { get; set; }

        public Folder Folder { get; set; }

        public string Ip { get; set; }

        public Guid MediaId { get; set; }

        public int Port { get; set; }
    }
}
