// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite, Mesh, SpriteAtlas and Graphics: blank placeholders
// that keep their sizes and pixels.
using System;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width = 2;
        internal int _height = 2;

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        // A blank texture is opaque white.
        public Color GetPixel(int x, int y)
        {
            if (_pixels == null)
            {
                return Color.white;
            }
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them by the texture's wrap mode.
            x = Mathf.Clamp(x, 0, _width - 1);
            y = Mathf.Clamp(y, 0, _height - 1);
            return _pixels[y * _width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (_pixels == null)
            {
                _pixels = new Color[_width * _height];
                Array.Fill(_pixels, Color.white);
            }
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = color;
            }
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        private bool _created;

        public RenderTexture(int width, int height, int depth)
        {
            // The depth, and the format of the overload below, are not kept in this stub, whereas
            // Unity builds the texture with them.
            _width = width;
            _height = height;
        }

        public RenderTexture(int width, int height, int depth, GraphicsFormat format) : this(width, height, depth) { }

        public bool Create()
        {
            _created = true;
            return true;
        }

        public bool IsCreated() { return _created; }
        public void Release() { _created = false; }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit = 100f;

        internal Sprite() { }

        // A placeholder sprite is a blank 100 x 100 texture pivoted at its centre.
        public Texture2D texture { get { return Placeholder()._texture; } }
        public Rect rect { get { return Placeholder()._rect; } }
        public Vector2 pivot { get { return Placeholder()._pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }

        // Size in world units, centred on the pivot.
        public Bounds bounds
        {
            get
            {
                Rect r = rect;
                Vector2 size = r.size / _pixelsPerUnit;
                Vector2 center = (r.size / 2f - pivot) / _pixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0f));
            }
        }

        private Sprite Placeholder()
        {
            if (ReferenceEquals(_texture, null))
            {
                _texture = new Texture2D(100, 100) { name = name };
                _rect = new Rect(0f, 0f, 100f, 100f);
                _pivot = new Vector2(50f, 50f);
            }
            return this;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : string.Empty,
                _texture = texture,
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit
            };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }

        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Graphics
    {
        // No pixels are drawn; the target counts as filled.
        public static void Blit(Texture source, RenderTexture dest)
        {
            dest?.Create();
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal Sprite[] _sprites = new Sprite[0];

        // A placeholder atlas (no sprites given) holds one blank sprite per slot asked for.
        public int GetSprites(Sprite[] sprites)
        {
            if (_sprites.Length == 0)
            {
                _sprites = new Sprite[sprites.Length];
                for (int i = 0; i < _sprites.Length; i++)
                {
                    _sprites[i] = new Sprite { name = name + "_" + i };
                }
            }
            int count = Math.Min(sprites.Length, _sprites.Length);
            Array.Copy(_sprites, sprites, count);
            return count;
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_UNorm = 4
    }
}
