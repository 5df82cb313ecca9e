// Stands in for GifEncoder's AnimatedGifEncoder: writes a real animated GIF through SixLabors.ImageSharp.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace GifEncoder
{
    /// <summary>
    /// Collects each texture as a frame in memory and writes an endlessly looping GIF to the path
    /// on Finish; rows are flipped and alpha is dropped.
    /// </summary>
    public class AnimatedGifEncoder
    {
        readonly string path;
        int delay;
        Image<Rgba32> gif;

        public AnimatedGifEncoder(string path) { this.path = path; }

        /// <summary>Delay between frames in milliseconds.</summary>
        public void SetDelay(int ms) { delay = ms; }

        public void AddFrame(Texture2D t)
        {
            Image<Rgba32> frame = new Image<Rgba32>(t.width, t.height);
            for (int y = 0; y < t.height; y++)
                for (int x = 0; x < t.width; x++)
                {
                    Color32 c = t.GetPixel(x, y);
                    frame[x, t.height - 1 - y] = new Rgba32(c.r, c.g, c.b, 255);
                }
            frame.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay / 10;
            if (gif == null) { gif = frame; gif.Metadata.GetGifMetadata().RepeatCount = 0; return; }
            gif.Frames.AddFrame(frame.Frames.RootFrame);
            frame.Dispose();
        }

        public void Finish()
        {
            if (gif == null) return;
            gif.SaveAsGif(path);
            gif.Dispose();
            gif = null;
        }
    }
}
