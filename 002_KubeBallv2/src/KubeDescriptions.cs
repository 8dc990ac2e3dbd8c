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
        public static Color[] colorOne;
        public static Color[] colorTwo;
        public static string[] names;
        public static string[] desc;

        /// <summary>
        /// Fills parallel lookup tables indexed by KubeNumber. The arrays hold 12 entries, one per
        /// kube listed here. Adding a kube means enlarging all four arrays, or its index runs past
        /// the end.
        /// </summary>
        public static void initialize()
        {
            // colorTwo is created here but no value is assigned in this method, so each entry
            // keeps the default Color.
            colorOne = new Color[12];
            colorTwo = new Color[12];
            names = new string[12];
            desc = new string[12];

            // Kinetic and ninja share the same primary colour.
            colorOne[(int)KubeNumber.kinetic] = Colors.ninjaBlue();
            colorOne[(int)KubeNumber.fire] = Color.Red;
            colorOne[(int)KubeNumber.frost] = Colors.coolBlue();
            colorOne[(int)KubeNumber.gum] = Colors.pink();
            colorOne[(int)KubeNumber.spark] = Colors.ninjaOrange();
            colorOne[(int)KubeNumber.magic] = Color.Yellow;
            colorOne[(int)KubeNumber.ninja] = Colors.ninjaBlue();
            colorOne[(int)KubeNumber.cowboy] = Colors.brown();
            colorOne[(int)KubeNumber.atom] = Color.Aqua;
            colorOne[(int)KubeNumber.shadow] = Colors.purple();
            colorOne[(int)KubeNumber.machine] = Color.Silver;
            colorOne[(int)KubeNumber.ancient] = Colors.sand();

            names[(int)KubeNumber.kinetic] = "KINETIC KUBE";
            names[(int)KubeNumber.fire] = "FIRE KUBE";
            names[(int)KubeNumber.frost] = "FROST KUBE";
            names[(int)KubeNumber.gum] = "GUM KUBE";
            names[(int)KubeNumber.spark] = "SPARK KUBE";
            names[(int)KubeNumber.magic] = "MAGIC KUBE";
            names[(int)KubeNumber.ninja] = "NINJA KUBE";
            names[(int)KubeNumber.cowboy] = "COWBOY KUBE";
            names[(int)KubeNumber.atom] = "ATOM KUBE";
            names[(int)KubeNumber.shadow] = "SHADOW KUBE";
            names[(int)KubeNumber.machine] = "MACHINE KUBE";
            names[(int)KubeNumber.ancient] = "ANCIENT KUBE";

            // Descriptions are upper case, in line with the names.
            desc[(int)KubeNumber.kinetic] = "CREATES 3 KINETIC PADDLES";
            desc[(int)KubeNumber.fire] = "FIRES PLAY BALL AT OPPONENT";
            desc[(int)KubeNumber.frost] = "FREEZES OPPONENT";
            desc[(int)KubeNumber.gum] = "CATCHES AND SHOOTS BALL";
            desc[(int)KubeNumber.spark] = "REVERSES OPPONENT CONTROLS";
            desc[(int)KubeNumber.magic] = "CREATES AN ILLUSIONARY BALL";
            desc[(int)KubeNumber.ninja] = "THROWS A SMOKE BOMB";
            desc[(int)KubeNumber.cowboy] = "SHOOTS MISSILE AT PLAY BALL";
            desc[(int)KubeNumber.atom] = "GROWS AND SHRINKS PADDLES";
            desc[(int)KubeNumber.shadow] = "TURNS BALL INVISIBLE";
            desc[(int)KubeNumber.machine] = "CREATES VACUUM NEAR OPPONENT";
            desc[(int)KubeNumber.ancient] = "CONTROLS TIME";
        }
    }
}
