/*
 * Builds static lookup tables of display data for each kube type: a color, an uppercase name and a
 * one-line ability description, each array indexed by the integer value of Kube.KubeType. The
 * arrays are null until initialize runs, so it must be called before any reader indexes them, and
 * calling it again replaces all four arrays with fresh ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using DreamLibrary2;
using KubeBallv2.Specials;

namespace KubeBallv2
{
    public static class KubeDescriptions
    {
        /// <summary>
        /// Primary color per kube type; kinetic and ninja both get the same ninjaBlue value.
        /// </summary>
        public static Color[] colorOne;
        public static Color[] colorTwo;
        /// <summary>
        /// Display names; the text can differ from the enum member, as ice shows FROST and
        /// lightning shows SPARK.
        /// </summary>
        public static string[] names;
        /// <summary>
        /// Short ability text for each kube, indexed the same way as names.
        /// </summary>
        public static string[] desc;

        /// <summary>
        /// Fills parallel lookup tables indexed by Kube.KubeType. The arrays hold 12 entries, one per
        /// kube listed here. Adding a kube means enlarging all four arrays, or its index runs past
        /// the end.
        /// </summary>
        public static void initialize()
        {
            // Each array is replaced rather than cleared, so references taken before a second call
            // keep the old contents.
            colorOne = new Color[12];
            colorTwo = new Color[12];
            names = new string[12];
            desc = new string[12];

            // Indexing through the enum cast makes the order of these assignments irrelevant, but
            // every enum value used here must stay below 12.
            colorOne[(int)Kube.KubeType.kinetic] = Colors.ninjaBlue();
            colorOne[(int)Kube.KubeType.fire] = Color.Red;
            colorOne[(int)Kube.KubeType.ice] = Colors.coolBlue();
            colorOne[(int)Kube.KubeType.gum] = Colors.pink();
            colorOne[(int)Kube.KubeType.lightning] = Colors.ninjaOrange();
            colorOne[(int)Kube.KubeType.magic] = Color.Yellow;
            colorOne[(int)Kube.KubeType.ninja] = Colors.ninjaBlue();
            colorOne[(int)Kube.KubeType.cowboy] = Colors.brown();
            colorOne[(int)Kube.KubeType.atom] = Color.Aqua;
            colorOne[(int)Kube.KubeType.shadow] = Colors.purple();
            colorOne[(int)Kube.KubeType.machine] = Color.Silver;
            colorOne[(int)Kube.KubeType.ancient] = Colors.sand();

            names[(int)Kube.KubeType.kinetic] = "KINETIC KUBE";
            names[(int)Kube.KubeType.fire] = "FIRE KUBE";
            names[(int)Kube.KubeType.ice] = "FROST KUBE";
            names[(int)Kube.KubeType.gum] = "GUM KUBE";
            names[(int)Kube.KubeType.lightning] = "SPARK KUBE";
            names[(int)Kube.KubeType.magic] = "MAGIC KUBE";
            names[(int)Kube.KubeType.ninja] = "NINJA KUBE";
            names[(int)Kube.KubeType.cowboy] = "COWBOY KUBE";
            names[(int)Kube.KubeType.atom] = "ATOM KUBE";
            names[(int)Kube.KubeType.shadow] = "SHADOW KUBE";
            names[(int)Kube.KubeType.machine] = "MACHINE KUBE";
            names[(int)Kube.KubeType.ancient] = "ANCIENT KUBE";

            desc[(int)Kube.KubeType.kinetic] = "CREATES 3 KINETIC PADDLES";
            desc[(int)Kube.KubeType.fire] = "FIRES PLAY BALL AT OPPONENT";
            desc[(int)Kube.KubeType.ice] = "FREEZES OPPONENT";
            desc[(int)Kube.KubeType.gum] = "CATCHES AND SHOOTS BALL";
            desc[(int)Kube.KubeType.lightning] = "REVERSES OPPONENT CONTROLS";
            desc[(int)Kube.KubeType.magic] = "CREATES AN ILLUSIONARY BALL";
            desc[(int)Kube.KubeType.ninja] = "THROWS A SMOKE BOMB";
            desc[(int)Kube.KubeType.cowboy] = "SHOOTS MISSILE AT PLAY BALL";
            desc[(int)Kube.KubeType.atom] = "GROWS AND SHRINKS PADDLES";
            desc[(int)Kube.KubeType.shadow] = "TURNS BALL INVISIBLE";
            desc[(int)Kube.KubeType.machine] = "CREATES VACUUM NEAR OPPONENT";
            desc[(int)Kube.KubeType.ancient] = "CONTROLS TIME";
        }
    }
}
