/*
 * Reads a texture-atlas XML file from the title's content into the static textureAtlas, which
 * lists each sub-rectangle with its name, position and size. getFrames replaces any atlas loaded
 * before, so readers of textureAtlas see only the last file read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace KubeBallv2
{
    public static class XmlFlashReader
    {
        public static TextureAtlas textureAtlas;

        public class TextureAtlas
        {
            public List<SubTexture> subText;
        }

        public class SubTexture
        {
            public string name;
            public int x;
            public int y;
            public int width;
            public int height;
        }

        public static void getFrames(string fileName)
        {
            textureAtlas = new TextureAtlas();
            // The stream is closed as soon as XDocument.Load has read the whole document.
            Stream stream = TitleContainer.OpenStream(fileName);
            var document = XDocument.Load(stream);
            stream.Dispose();
            // Descendants also finds nested elements. The query is lazy and only runs at the
            // ToList below.
            var dataFromXml = from x in document.Descendants("TextureAtlas")
                              select new TextureAtlas
                              {
                                  // x, y, width and height must each be present and hold integer
                                  // text; a missing or non-numeric one throws and aborts the whole
                                  // load.
                                  subText = (from i in x.Descendants("SubTexture")
                                             select new SubTexture
                                             {
                                                 // The name is optional, so a missing one reads as null.
                                                 name = (string)i.Attribute("name"),
                                                 x = Convert.ToInt32(i.Attribute("x").Value),
                                                 y = Convert.ToInt32(i.Attribute("y").Value),
                                                 width = Convert.ToInt32(i.Attribute("width").Value),
                                                 height = Convert.ToInt32(i.Attribute("height").Value)
                                             }).ToList()
                              };

            // Only the first TextureAtlas element is kept. A file without one makes the [0] index
            // throw, which leaves textureAtlas as the empty atlas created above, with subText
            // null.
            textureAtlas = dataFromXml.ToList()[0];
        }
    }
}
