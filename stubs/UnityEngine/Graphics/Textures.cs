// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite: sizes and links only, no pixels; a blank sprite has a 1x1 texture.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        bool created;
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public bool Create() => created = true;
        public bool IsCreated() => created;
        public void Release() => created = false;
    }

    public class Sprite : Object
    {
        Texture2D tex;
        public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);
        public Vector2 pivot { get; private set; }
        public Texture2D texture => tex ?? (tex = new Texture2D(1, 1));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { tex = texture, rect = rect, pivot = pivot, name = texture?.name };
        }
    }
}
