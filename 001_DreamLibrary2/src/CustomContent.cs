/*
 * Pairs a plain content manager rooted at "Content" with a public loaded flag; BeginLoad only sets
 * the flag, and Unload clears it and releases the manager's assets whatever the flag held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DreamLibrary2
{
    public class CustomContent
    {
        public bool loaded;
        public ContentManager content;

        public CustomContent(GameServiceContainer service)
        {
            content = new ContentManager(service, "Content");
            loaded = false;
        }

        public void BeginLoad()
        {
            loaded = true;
        }

        public void Unload()
        {
            loaded = false;
            content.Unload();
        }
    }
}
