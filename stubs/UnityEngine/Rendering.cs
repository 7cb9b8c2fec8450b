// A plain stand-in for the engine's textures, cameras, gizmos and input, not the engine: there is
// no renderer, each gizmo draw writes one line to standard output, and the example sets the input.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped here; Unity keeps it in the texture's depth property.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        // Uploads the pixels to the graphics card in the engine; there is none here.
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.GetValueOrDefault(name);
        }
    }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Mono
        }

        public RenderTexture targetTexture { get; set; }
        public Vector2 lensShift { get; set; }
        public bool usePhysicalProperties { get; set; }
        /// <summary>
        /// Setting this leaves fieldOfView unchanged here; in Unity a physical camera's focal
        /// length and sensor size set its field of view.
        /// </summary>
        public float focalLength { get; set; }
        public float fieldOfView { get; set; } = 60f;

        // Fills bottom left, top left, top right and bottom right of the viewport at that distance.
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            Display d = Display.displays[0];
            float aspect = targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)d.renderingWidth / d.renderingHeight;
            float halfHeight = z * MathF.Tan(fieldOfView * MathF.PI / 360f);
            float halfWidth = halfHeight * aspect;
            float left = (viewport.x * 2 - 1) * halfWidth;
            float right = ((viewport.x + viewport.width) * 2 - 1) * halfWidth;
            float bottom = (viewport.y * 2 - 1) * halfHeight;
            float top = ((viewport.y + viewport.height) * 2 - 1) * halfHeight;
            outCorners[0] = new Vector3(left, bottom, z);
            outCorners[1] = new Vector3(left, top, z);
            outCorners[2] = new Vector3(right, top, z);
            outCorners[3] = new Vector3(right, bottom, z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = new Matrix4x4 { value = System.Numerics.Matrix4x4.Identity };

        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
        {
            Draw("frustum", matrix.MultiplyPoint(center) + string.Format(CultureInfo.InvariantCulture,
                " fov {0:0.###} far {1:0.####} near {2:0.####} aspect {3:0.####}", fov, maxRange, minRange, aspect));
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            Draw("cube", matrix.MultiplyPoint(center) + " size " + size);
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Draw("line", matrix.MultiplyPoint(from) + " to " + matrix.MultiplyPoint(to));
        }

        static void Draw(string shape, string values)
        {
            Console.WriteLine("gizmo " + shape + " " + color + " " + values);
        }
    }

    public class Display
    {
        public static Display[] displays = { new Display() };

        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the size the display actually renders at.
        /// </summary>
        public int renderingWidth { get; } = 1920;
        public int renderingHeight { get; } = 1080;
    }

    public enum KeyCode
    {
        Mouse0
    }

    public static class Input
    {
        static bool held;
        static bool wasHeld;

        public static Vector3 mousePosition { get; private set; }

        // The host's part, once a frame: where the mouse is and whether its left button is held.
        public static void SetMouse(Vector3 position, bool leftButtonHeld)
        {
            mousePosition = position;
            wasHeld = held;
            held = leftButtonHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            // The key is ignored: every key reads as the left mouse button given to SetMouse,
            // unlike Unity, which checks the key asked for.
            return held && !wasHeld;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held && wasHeld;
        }

        public static bool GetKey(KeyCode key)
        {
            return held;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
