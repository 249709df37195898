// Stand-in for Unity's device classes (the engine is not available here): two stand-in cameras whose frames are
// blank, a video player that keeps its URL and ends when stopped or when its clip time has run, and Canvas.

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
        // The stand-in cameras report no resolution list.
        public Resolution[] availableResolutions { get { return null; } }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get
            {
                return new[]
                {
                    new WebCamDevice { name = "Front Camera", isFrontFacing = true },
                    new WebCamDevice { name = "Back Camera", isFrontFacing = false }
                };
            }
        }

        public string deviceName { get; set; } = "";
        public bool isPlaying { get; private set; }

        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS)
        {
            width = requestedWidth;
            height = requestedHeight;
        }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        // A blank (black) frame of the requested size.
        public Color32[] GetPixels32()
        {
            Color32[] frame = new Color32[width * height];
            for (int i = 0; i < frame.Length; i++) frame[i].a = 255;
            return frame;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public string url;
        public VideoClip clip;
        public double length = 10.0;   // stand-in: the clip's duration in seconds
        double time;
        public bool isPlaying { get; private set; }
        public event EventHandler loopPointReached;

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = true;
            EngineLoop.Ticking += Advance;
        }

        public void Stop()
        {
            time = 0;
            Finish();
        }

        void Advance(float deltaTime)
        {
            if (Object.IsNull(this)) { EngineLoop.Ticking -= Advance; return; }
            if (!isActiveAndEnabled) return;
            time += deltaTime;
            if (time >= length) Finish();
        }

        void Finish()
        {
            if (!isPlaying) return;
            isPlaying = false;
            EngineLoop.Ticking -= Advance;
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
