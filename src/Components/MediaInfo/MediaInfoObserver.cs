/*
 * Reads a file synchronously through the native MediaInfo library and broadcasts the result to
 * subscribers of one shared instance. Read opens a handle, queries the first video stream's Width,
 * Height and FrameRate as text, and releases any handle it obtained in its finally block. A failed
 * open, a size that is not an integer, or a missing library or entry point yields a null
 * TechnicalInfo; listeners still get the result with the media id.
 */
using System;
using System.Runtime.InteropServices;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.MediaInfo
{
    /// <summary>
    /// Reads a media file's technical infos through the MediaInfo library and tells the listeners.
    /// </summary>
    public class MediaInfoObserver
    {
        private const string Library = "libmediainfo.so.0";
        /// <summary>
        /// Numeric arguments of the MediaInfo C API, as their names give them: video stream kind,
        /// text info kind, and lookup by parameter name.
        /// </summary>
        private const int StreamVideo = 1;
        private const int InfoText = 1;
        private const int InfoName = 0;

        public static MediaInfoObserver Instance { get; } = new MediaInfoObserver();

        public event Action<MediaInfoResultContainer> OnMediaInfoCompleted;

        /// <summary>
        /// Reads the width, height and frame rate of the file's first video stream, then raises
        /// OnMediaInfoCompleted for the media; TechnicalInfo is null when the file has no readable
        /// video stream.
        /// </summary>
        public void Observe(string contextualPath, Guid mediaId)
        {
            // Runs on the caller's thread and blocks until the file is read; the event fires even
            // when the read fails.
            var result = new MediaInfoResultContainer { MediaId = mediaId, TechnicalInfo = Read(contextualPath) };
            OnMediaInfoCompleted?.Invoke(result);
        }

        private static TechnicalInfo Read(string path)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = MediaInfoA_New();
                // Open returns zero when the file cannot be opened, which ends the read with null.
                if (handle == IntPtr.Zero || MediaInfoA_Open(handle, path) == UIntPtr.Zero)
                    return null;
                int width, height;
                // Width and height must both parse as integers, or the whole result is null; the
                // frame rate stays as text.
                if (!int.TryParse(Get(handle, "Width"), out width) || !int.TryParse(Get(handle, "Height"), out height))
                    return null;
                return new TechnicalInfo { Width = width, Height = height, VideoFramerate = Get(handle, "FrameRate") };
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                UnityEngine.Debug.LogError("MediaInfo library unavailable: " + e.Message);
                return null;
            }
            finally
            {
                // Close then Delete, only for a handle that New actually returned.
                if (handle != IntPtr.Zero)
                {
                    MediaInfoA_Close(handle);
                    MediaInfoA_Delete(handle);
                }
            }
        }

        private static string Get(IntPtr handle, string parameter)
        {
            // Queries the first video stream (number 0) by parameter name; PtrToStringUTF8 copies
            // the library's text into a managed string, and a zero pointer gives null, which then
            // fails to parse.
            return Marshal.PtrToStringUTF8(MediaInfoA_Get(handle, (UIntPtr)StreamVideo, UIntPtr.Zero, parameter, (UIntPtr)InfoText, (UIntPtr)InfoName));
        }

        [DllImport(Library)]
        private static extern IntPtr MediaInfoA_New();

        [DllImport(Library)]
        private static extern UIntPtr MediaInfoA_Open(IntPtr handle, [MarshalAs(UnmanagedType.LPUTF8Str)] string fileName);

        [DllImport(Library)]
        private static extern IntPtr MediaInfoA_Get(IntPtr handle, UIntPtr streamKind, UIntPtr streamNumber, [MarshalAs(UnmanagedType.LPUTF8Str)] string parameter, UIntPtr infoKind, UIntPtr searchKind);

        [DllImport(Library)]
        private static extern void MediaInfoA_Close(IntPtr handle);

        [DllImport(Library)]
        private static extern void MediaInfoA_Delete(IntPtr handle);
    }
}
