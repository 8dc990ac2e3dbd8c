// Stand-in for the console's video playback (Microsoft.Xna.Framework.Media.Video and
// VideoPlayer), which MonoGame does not implement on DesktopGL: a video is a blank clip of a
// fixed length, and the player shows a blank frame until that length has passed. It is compiled
// into the game, so it is used instead of MonoGame's own types of the same names.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public TimeSpan Duration { get; internal set; }
    }

    /// <summary>
    /// Reads a placeholder clip: its width, height and length in milliseconds.
    /// </summary>
    public class VideoStandInReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            Video video = new Video();
            video.GraphicsDevice = graphics.GraphicsDevice;
            video.Width = input.ReadInt32();
            video.Height = input.ReadInt32();
            video.Duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            return video;
        }
    }

    public class VideoPlayer : IDisposable
    {
        Video video;
        Texture2D frame;
        Stopwatch clock = new Stopwatch();

        public MediaState State
        {
            get
            {
                if (video == null || clock.Elapsed >= video.Duration)
                    return MediaState.Stopped;
                return MediaState.Playing;
            }
        }

        public void Play(Video _video)
        {
            video = _video;
            if (frame == null)
            {
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                Color[] black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                frame.SetData(black);
            }
            clock.Restart();
        }

        public Texture2D GetTexture()
        {
            return frame;
        }

        public void Stop()
        {
            video = null;
        }

        public void Dispose()
        {
            if (frame != null)
                frame.Dispose();
            frame = null;
        }
    }
}
