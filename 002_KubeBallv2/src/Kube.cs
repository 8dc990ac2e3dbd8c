/*
 * Loads one kube's sprite sheet and builds its animator. load picks one of twelve per-type loaders
 * from the KubeType value. Each loader replaces the texture and the inherited animator, then adds
 * five timed cells in the same pattern of durations: two quick, one medium and two long. Every
 * literal pixel figure is multiplied by photoshopScale and truncated to int. Some loaders pass
 * texture.Height unscaled, so they must read it after their Load call. unload disposes the current
 * texture and clears the field, so it needs a prior load.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using KubeBallv2.Specials;
using DreamLibrary2;

#endregion

namespace KubeBallv2
{
    public class Kube:Sprite
    {
        /// <summary>
        /// Twelve kube kinds. load has a case for each, and any other value cast to this type falls
        /// through to the ancient loader.
        /// </summary>
        public enum KubeType { kinetic, fire, ice, gum, lightning, magic, ninja, cowboy, atom, shadow, machine, ancient }
        /// <summary>
        /// Set by load before the switch reads it, so it always names the kind whose sheet is
        /// currently loaded.
        /// </summary>
        private KubeType kubeType;

        /// <summary>
        /// Durations in seconds passed to TimeSpan.FromSeconds. quickAnim times the first two cells
        /// of every loader, mediumAnim the third and longAnim the last two, so changing one value
        /// retimes that slot for all twelve kinds at once.
        /// </summary>
        private float quickAnim = 0.8f;
        private float mediumAnim = 1.5f;
        private float longAnim = 2f;
        /// <summary>
        /// Every literal pixel figure is multiplied by this and cast to int, which truncates: 417
        /// becomes 208 and 87 becomes 43. Values read from texture.Height and the added +1, -1 and
        /// +2 offsets are not scaled, so changing this factor leaves those parts as they are.
        /// </summary>
        private float photoshopScale = 0.5f;

        /// <summary>
        /// Reset to 1 by every call to load; nothing else in this class writes it.
        /// </summary>
        public float privateScale;
        /// <summary>
        /// Holds the sheet for the current kind and starts out null. Each loader overwrites it, and
        /// unload disposes it and sets it back to null.
        /// </summary>
        public Texture2D texture;
        /// <summary>
        /// Five animation states; each loader adds exactly five cells, the same count as this enum
        /// has values.
        /// </summary>
        public enum KubeAnim { normal, hit, special, lose, win}

        /// <summary>
        /// Resets privateScale, stores the kind, then runs the matching loader, which sets texture
        /// and animator. It must run before unload or any use of texture, since texture starts out
        /// null.
        /// </summary>
        public void load(ContentManager content, KubeType _kubeType)
        {
            privateScale = 1f;

            kubeType = _kubeType;
            // Every named KubeType has its own case, so default is reached only by an out-of-range
            // value such as (KubeType)12, which then loads the ancient sheet.
            switch (kubeType)
            {
                case KubeType.ancient:
                    loadAncient(content);
                    break;
                case KubeType.atom:
                    loadAtom(content);
                    break;
                case KubeType.cowboy:
                    loadCowboy(content);
                    break;
                case KubeType.fire:
                    loadFire(content);
                    break;
                case KubeType.gum:
                    loadGum(content);
                    break;
                case KubeType.ice:
                    loadIce(content);
                    break;
                case KubeType.kinetic:
                    loadKinetic(content);
                    break;
                case KubeType.lightning:
                    loadLightning(content);
                    break;
                case KubeType.machine:
                    loadMachine(content);
                    break;
                case KubeType.magic:
                    loadMagic(content);
                    break;
                case KubeType.ninja:
                    loadNinja(content);
                    break;
                case KubeType.shadow:
                    loadShadow(content);
                    break;
                default:
                    loadAncient(content);
                    break;
            }
        }
        /// <summary>
        /// Disposes the loaded texture and clears the field. With no prior load, or on a second
        /// call without a reload, texture is null and the Dispose call throws
        /// NullReferenceException.
        /// </summary>
        public void unload()
        {
            texture.Dispose();
            texture = null;
        }
        /// <summary>
        /// All five cells pass texture.Height unscaled as the fourth integer, so the Load line must
        /// stay first. The first cell works out to 208, 0, 103, texture.Height, 48, 43 from 417, 0,
        /// 206, 96, 87 at scale 0.5.
        /// </summary>
        public void loadAncient(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\ancientKube");

            // A new Animator on every load means cells added by an earlier load do not carry over
            // to this kind.
            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(417 * photoshopScale), (int)(0 * photoshopScale),
                (int)( 206* photoshopScale)
                , texture.Height, (int)(96*photoshopScale),
                (int)(87 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(210 * photoshopScale), (int)(0 * photoshopScale),
                (int)(206 * photoshopScale), texture.Height, (int)(96 * photoshopScale),
                (int)(86 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(206 * photoshopScale), texture.Height, (int)(96 * photoshopScale),
                (int)(87 * photoshopScale));

            // The +1 is added after truncation: 836 × 0.5 = 418, plus 1 gives 419, a shift that
            // does not follow photoshopScale.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(836 * photoshopScale)+1, (int)(0 * photoshopScale),
                (int)(210 * photoshopScale), texture.Height, (int)(95 * photoshopScale),
                (int)(87 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(628 * photoshopScale), (int)(0 * photoshopScale),
                (int)(210 * photoshopScale), texture.Height, (int)(96 * photoshopScale),
                (int)(87 * photoshopScale));
        }
        /// <summary>
        /// Every figure here is a literal, heights included, so the cells do not depend on the
        /// texture's size. The first cell traces 449, 8, 206, 174, 103, 87 to 224, 4, 103, 87, 51,
        /// 43.
        /// </summary>
        public void loadAtom(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\atomKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(449 * photoshopScale), (int)(8 * photoshopScale),
                (int)(206 * photoshopScale), (int)(174 * photoshopScale),
                (int)(103 * photoshopScale),
                (int)(87 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(239 * photoshopScale), (int)(8 * photoshopScale),
                (int)(206 * photoshopScale), (int)(174 * photoshopScale),
                (int)(103 * photoshopScale),
                (int)(86 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(877 * photoshopScale), (int)(12 * photoshopScale),
                (int)(206 * photoshopScale), (int)( 178* photoshopScale),
                (int)(102 * photoshopScale),
                (int)(89 * photoshopScale));

            // The height becomes (int)(173 × 0.5) + 1 = 86 + 1 = 87, and the width 230 gives 115,
            // wider than the 103 of the first two cells.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(230 * photoshopScale), (int)(173 * photoshopScale)+1,
                (int)(115 * photoshopScale),
                (int)(86 * photoshopScale));

            // Here 174 × 0.5 = 87, plus 1 gives 88, one more than the first two cells' height of
            // 87.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(659 * photoshopScale), (int)(8 * photoshopScale),
                (int)(207 * photoshopScale), (int)(174 * photoshopScale)+1,
                (int)(103 * photoshopScale),
                (int)(87 * photoshopScale));
        }
        /// <summary>
        /// Literals only, with nonzero y offsets such as 57 → 28, so these cells start below the
        /// sheet's top edge. The last integer is 152 → 76 in the quick cells.
        /// </summary>
        public void loadCowboy(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\cowboyKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(429 * photoshopScale), (int)(57 * photoshopScale),
                (int)(200 * photoshopScale), (int)(231 * photoshopScale),
                (int)(87 * photoshopScale),
                (int)(152 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(640 * photoshopScale), (int)(57 * photoshopScale),
                (int)(200 * photoshopScale), (int)(232 * photoshopScale),
                (int)(86 * photoshopScale),
                (int)(152 * photoshopScale));

            // The medium cell starts at y 0 and is taller: 289 → 144 high, with 210 → 105 for the
            // last integer, against 115 and 76 in the first cell.
            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(216 * photoshopScale), (int)(0 * photoshopScale),
                (int)(181 * photoshopScale), (int)(289 * photoshopScale),
                (int)(94 * photoshopScale),
                (int)(210 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(851 * photoshopScale), (int)(58 * photoshopScale),
                (int)(200 * photoshopScale), (int)(231 * photoshopScale),
                (int)(87 * photoshopScale),
                (int)(151 * photoshopScale));

            // An x of 1 truncates to 0, since 1 × 0.5 = 0.5 and the cast drops the fraction.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(1 * photoshopScale), (int)(52 * photoshopScale),
                (int)(198 * photoshopScale), (int)(232 * photoshopScale),
                (int)(86 * photoshopScale),
                (int)(152 * photoshopScale));
        }
        /// <summary>
        /// Literals only. The first cell traces 406, 19, 196, 168, 97, 84 to 203, 9, 98, 84, 48,
        /// 42.
        /// </summary>
        public void loadFire(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\fireKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(406 * photoshopScale), (int)(19 * photoshopScale),
                (int)(196 * photoshopScale), (int)(168 * photoshopScale),
                (int)(97 * photoshopScale),
                (int)(84 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(616 * photoshopScale), (int)(16 * photoshopScale),
                (int)(198 * photoshopScale), (int)(168 * photoshopScale),
                (int)(99 * photoshopScale),
                (int)(84 * photoshopScale));

            // The medium cell is wider, 222 → 111, against 98 and 99 in the quick cells.
            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(829 * photoshopScale), (int)(19 * photoshopScale),
                (int)(222 * photoshopScale), (int)(167 * photoshopScale),
                (int)(111 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(199 * photoshopScale), (int)(182 * photoshopScale),
                (int)(99 * photoshopScale),
                (int)(90 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(207 * photoshopScale), (int)(11 * photoshopScale),
                (int)(196 * photoshopScale), (int)(170 * photoshopScale),
                (int)(97 * photoshopScale),
                (int)(85 * photoshopScale));
        }
        /// <summary>
        /// Literals only. The second quick cell starts at x 0 and y 17 → 8.
        /// </summary>
        public void loadGum(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\gumKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(437 * photoshopScale), (int)(4 * photoshopScale),
                (int)(215 * photoshopScale), (int)(195 * photoshopScale),
                (int)(107 * photoshopScale),
                (int)(96 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(0 * photoshopScale), (int)(17 * photoshopScale),
                (int)(205 * photoshopScale), (int)(193 * photoshopScale),
                (int)(102 * photoshopScale),
                (int)(96 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(217 * photoshopScale), (int)(12 * photoshopScale),
                (int)(215 * photoshopScale), (int)(193 * photoshopScale),
                (int)(107 * photoshopScale),
                (int)(96 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(657 * photoshopScale), (int)(3 * photoshopScale),
                (int)(233 * photoshopScale), (int)(197 * photoshopScale),
                (int)(116 * photoshopScale),
                (int)(98 * photoshopScale));

            // This is the widest cell in the gum sheet, 297 → 148, starting at x 902 → 451.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(902 * photoshopScale), (int)(0 * photoshopScale),
                (int)(297 * photoshopScale), (int)(194 * photoshopScale),
                (int)(112 * photoshopScale),
                (int)(97 * photoshopScale));
        }
        /// <summary>
        /// Loads the v2 ice asset, with literals only. The first cell traces 447, 3, 223, 191 to
        /// 223, 1, 111, 95.
        /// </summary>
        public void loadIce(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\iceKubev2");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(447 * photoshopScale), (int)(3 * photoshopScale),
                (int)(223 * photoshopScale), (int)(191* photoshopScale),
                (int)(111 * photoshopScale),
                (int)(95 * photoshopScale));

            // The height gets +2 after truncation: 188 × 0.5 = 94, plus 2 gives 96, one above the
            // first cell's 95.
            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(693 * photoshopScale), (int)(3 * photoshopScale),
                (int)(218 * photoshopScale), (int)(188 * photoshopScale)+2,
                (int)(109 * photoshopScale),
                (int)(94 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(221 * photoshopScale), (int)(0 * photoshopScale),
                (int)(219 * photoshopScale), (int)(188 * photoshopScale),
                (int)(109 * photoshopScale),
                (int)(94 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(917 * photoshopScale), (int)(3 * photoshopScale),
                (int)(224 * photoshopScale), (int)(191 * photoshopScale),
                (int)(112 * photoshopScale),
                (int)(95 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(210 * photoshopScale), (int)(188 * photoshopScale),
                (int)(104 * photoshopScale),
                (int)(94 * photoshopScale));
        }
        /// <summary>
        /// As in the ancient sheet, every height is texture.Height unscaled, so the Load call must
        /// stay first. The x offsets 187, 371, 753, 0 and 556 become 93, 185, 376, 0 and 278.
        /// </summary>
        public void loadKinetic(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\kineticKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(187 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height,
                (int)(88 * photoshopScale),
                (int)(85 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(371 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height,
                (int)(88 * photoshopScale),
                (int)(85 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(753 * photoshopScale), (int)(0 * photoshopScale),
                (int)(176 * photoshopScale), texture.Height,
                (int)(88 * photoshopScale),
                (int)(84 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(176 * photoshopScale), texture.Height,
                (int)(88 * photoshopScale),
                (int)(85 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(556 * photoshopScale), (int)(0 * photoshopScale),
                (int)(178 * photoshopScale), texture.Height,
                (int)(89 * photoshopScale),
                (int)(84 * photoshopScale));
        }

        /// <summary>
        /// Heights come from texture.Height. Widths narrow slightly from cell to cell: 176 → 88,
        /// 174 → 87, then 172 → 86.
        /// </summary>
        public void loadLightning(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\lightningKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(181 * photoshopScale), (int)(0 * photoshopScale),
                (int)(176 * photoshopScale), texture.Height,
                (int)(87 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(361 * photoshopScale), (int)(0 * photoshopScale),
                (int)(174 * photoshopScale), texture.Height,
                (int)(87 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(545 * photoshopScale), (int)(0 * photoshopScale),
                (int)(172 * photoshopScale), texture.Height,
                (int)(85 * photoshopScale),
                (int)(82 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(174 * photoshopScale), texture.Height,
                (int)(86 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(731 * photoshopScale), (int)(0 * photoshopScale),
                (int)(174 * photoshopScale), texture.Height,
                (int)(86 * photoshopScale),
                (int)(83 * photoshopScale));
        }
        /// <summary>
        /// Heights are texture.Height plus 1 for the first and third cells and minus 1 for the
        /// other three, with the offsets not scaled. For a 100-pixel-high texture that gives 101
        /// and 99.
        /// </summary>
        public void loadMachine(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\machineKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(750 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height+1,
                (int)(88 * photoshopScale),
                (int)(81 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(190 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height-1,
                (int)(88 * photoshopScale),
                (int)(82 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(562 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height+1,
                (int)(88 * photoshopScale),
                (int)(81 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(176 * photoshopScale), texture.Height-1,
                (int)(88 * photoshopScale),
                (int)(82 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(377 * photoshopScale), (int)(0 * photoshopScale),
                (int)(177 * photoshopScale), texture.Height-1,
                (int)(88 * photoshopScale),
                (int)(82 * photoshopScale));
        }
        /// <summary>
        /// Literals only. The medium cell at x 0, y 0 is the largest in this sheet, 202 × 252 → 101
        /// × 126.
        /// </summary>
        public void loadMagic(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\magicKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(401 * photoshopScale), (int)(42 * photoshopScale),
                (int)(180 * photoshopScale), (int)(212 * photoshopScale),
                (int)(89 * photoshopScale),
                (int)(129 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(210 * photoshopScale), (int)(41 * photoshopScale),
                (int)(180 * photoshopScale), (int)(210 * photoshopScale),
                (int)(89 * photoshopScale),
                (int)(129 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(202 * photoshopScale), (int)(252 * photoshopScale),
                (int)(90 * photoshopScale),
                (int)(172 * photoshopScale));

            // The height is (int)(212 × 0.5) − 1 = 106 − 1 = 105; the last cell does the same to
            // 216, giving 107.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(591 * photoshopScale), (int)(43 * photoshopScale),
                (int)(182 * photoshopScale), (int)(212 * photoshopScale) -1,
                (int)(90 * photoshopScale),
                (int)(128 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(781 * photoshopScale), (int)(37 * photoshopScale),
                (int)(180 * photoshopScale), (int)(216 * photoshopScale) - 1,
                (int)(89 * photoshopScale),
                (int)(133 * photoshopScale));
        }
        /// <summary>
        /// Loads the v2 ninja asset, with literals only. Its cells are wider than the other sheets'
        /// cells, 258 → 129, with a fifth integer of 157 → 78.
        /// </summary>
        public void loadNinja(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\ninjaKubev2");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(527 * photoshopScale), (int)(6 * photoshopScale),
                (int)(258 * photoshopScale), (int)(175 * photoshopScale),
                (int)(157 * photoshopScale),
                (int)(86 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(785 * photoshopScale), (int)(1 * photoshopScale),
                (int)(260 * photoshopScale), (int)(177 * photoshopScale),
                (int)(159 * photoshopScale),
                (int)(88 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(266 * photoshopScale), (int)(5 * photoshopScale),
                (int)(259 * photoshopScale), (int)(177 * photoshopScale),
                (int)(155 * photoshopScale),
                (int)(88 * photoshopScale));

            // An x of 1053 truncates to 526, the largest offset in this file.
            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(1053 * photoshopScale), (int)(0 * photoshopScale),
                (int)(257 * photoshopScale), (int)(175 * photoshopScale),
                (int)(157 * photoshopScale),
                (int)(87 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(0 * photoshopScale), (int)(12 * photoshopScale),
                (int)(258 * photoshopScale), (int)(174 * photoshopScale),
                (int)(157 * photoshopScale),
                (int)(87 * photoshopScale));
        }
        /// <summary>
        /// Heights come from texture.Height. The medium cell sits at x 0 and the long ones at 196 →
        /// 98 and 818 → 409.
        /// </summary>
        public void loadShadow(ContentManager content)
        {
            texture = content.Load<Texture2D>("KubesSmaller\\shadowKube");

            animator = new Animator();

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(401 * photoshopScale), (int)(0 * photoshopScale),
                (int)(186 * photoshopScale), texture.Height,
                (int)(93 * photoshopScale),
                (int)(84 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(quickAnim),
                (int)(605 * photoshopScale), (int)(0 * photoshopScale),
                (int)(186 * photoshopScale), texture.Height,
                (int)(93 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(mediumAnim),
                (int)(0 * photoshopScale), (int)(0 * photoshopScale),
                (int)(185 * photoshopScale), texture.Height,
                (int)(92 * photoshopScale),
                (int)(84 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(196 * photoshopScale), (int)(0 * photoshopScale),
                (int)(186 * photoshopScale), texture.Height,
                (int)(93 * photoshopScale),
                (int)(83 * photoshopScale));

            animator.addCell(TimeSpan.FromSeconds(longAnim),
                (int)(818 * photoshopScale), (int)(0 * photoshopScale),
                (int)(185 * photoshopScale), texture.Height,
                (int)(92 * photoshopScale),
                (int)(84 * photoshopScale));
        }
    }
}
