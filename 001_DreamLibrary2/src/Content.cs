/*
 * Wraps the framework content manager, rooted at the "Content" folder, so assets are freed only
 * through AllowUnload. Load sets a flag saying assets may be held, the plain Unload override
 * throws, and AllowUnload runs the base unload once per loaded stretch and reports whether it did.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System;

namespace DreamLibrary2
{
    public class Content : ContentManager
    {
        bool isLoaded;

        public Content(IServiceProvider services)
            : base(services, "Content")
        {
            isLoaded = false;
        }

        public override T Load<T>(string assetName)
        {
            isLoaded = true;
            return base.Load<T>(assetName);
        }

        public override void Unload()
        {
            throw new Exception("Use AllowUnload method");
        }

        public bool AllowUnload()
        {
            // A second call with no Load in between returns false and skips the base unload.
            if (isLoaded)
            {
                isLoaded = false;
                base.Unload();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Dispose releases the assets through AllowUnload, since the base path calls Unload.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AllowUnload();
            }
            // Passing false keeps the base from reaching the throwing Unload override.
            base.Dispose(false);
        }
    }
}
