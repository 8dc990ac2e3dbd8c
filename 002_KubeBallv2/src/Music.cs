/*
 * Loads the looping background song, which starts playing at once, and wraps each sound effect in
 * a Sound that owns a single reusable instance. Because each effect has one instance, it never
 * overlaps itself, and calling play while it sounds does nothing. Effect loudness is the shared
 * soundVolume times each Sound's own volumeMod, applied whenever a sound starts or resumes.
 * pauseAll, resumeAll and stopAll apply the same action to every loaded effect. load must run
 * before any of these or any play call, since the Sound fields stay null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KubeBallv2
{
    public static class Music
    {
        /// <summary>
        /// This is read only when a sound starts or resumes, so a change does not reach an instance
        /// that is already playing. For example, 0.75 with a volumeMod of 0.5 plays at 0.375.
        /// </summary>
        public static float soundVolume;
        public static Song song;

        /// <summary>
        /// Holds one loaded effect and one instance of it, and keeps the playback state and pitch
        /// between calls.
        /// </summary>
        public class Sound
        {
            public SoundEffect soundEffect;
            public SoundEffectInstance instance;
            public float volumeMod;
            /// <summary>
            /// Plays at the full shared volume, because volumeMod is 1.0.
            /// </summary>
            public void load(ContentManager content, string _name)
            {
                soundEffect = content.Load<SoundEffect>(_name);
                instance = soundEffect.CreateInstance();
                volumeMod = 1.0f;
            }
            /// <summary>
            /// Same as the other overload, but _volumeMod scales this sound against soundVolume, so
            /// 0.5 makes it half as loud as its neighbours.
            /// </summary>
            public void load(ContentManager content, string _name, float _volumeMod)
            {
                soundEffect = content.Load<SoundEffect>(_name);
                instance = soundEffect.CreateInstance();
                volumeMod = _volumeMod;
            }
            public void play()
            {
                // A Playing instance is left alone, so repeated triggers while it sounds neither
                // restart it nor stack copies.
                if (instance.State == SoundState.Stopped || instance.State == SoundState.Paused)
                {
                    // The volume is recomputed on every start so the current soundVolume is used.
                    instance.Volume = soundVolume * volumeMod;
                    instance.Play();
                }
            }
            public void pause()
            {
                // Only a playing sound is paused, so resumeAll later brings back just the sounds
                // that were cut off and not ones that had already ended.
                if (instance.State == SoundState.Playing) instance.Pause();
            }
            public void resume()
            {
                // Stopped sounds are not restarted here, and only paused ones continue.
                if (instance.State == SoundState.Paused)
                {
                    instance.Volume = soundVolume * volumeMod;
                    instance.Resume();
                }
            }
            public void stop()
            {
                // Unlike pause and resume, this is applied whatever the current state is.
                instance.Stop();
            }
        }

        public static Sound ballHit;
        public static Sound fireBall;
        public static Sound rubberSnap;
        public static Sound cannonFire;
        public static Sound bombLanding;
        public static Sound glassBreak;
        public static Sound glassCrack;
        public static Sound electronicSurge;
        public static Sound vacuum;
        public static Sound inflate;
        public static Sound metalic;
        public static Sound grow;
        public static Sound powerBallSound;
        public static Sound celebrate;
        public static Sound whoosh;
        public static Sound spawn;
        public static Sound rewind;

        /// <summary>
        /// MediaPlayer.IsRepeating makes the song loop, and it starts at full MediaPlayer volume,
        /// separate from soundVolume.
        /// </summary>
        public static void load(ContentManager content)
        {            
            song = content.Load<Song>("Music\\squarecircle");
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 1.0f;
            MediaPlayer.Play(song);

            // The default effect volume, which every Sound multiplies by its volumeMod.
            soundVolume = 0.75f;
            
            rewind = new Sound();
            rewind.load(content, "Sounds\\Tape Rewinding 01");

            spawn = new Sound();
            spawn.load(content, "Sounds\\flashwipe06", 0.5f);
            // Pitch is set on the stored instance, so it lasts for every later play. XNA pitch
            // runs from -1 to 1, so -0.2 is slightly lower.
            spawn.instance.Pitch = -0.2f;

            whoosh = new Sound();
            whoosh.load(content, "Sounds\\whoosh23");
            
            celebrate = new Sound();
            celebrate.load(content, "Sounds\\Ya");

            powerBallSound = new Sound();
            powerBallSound.load(content, "Sounds\\musical10");
            
            grow = new Sound();
            grow.load(content, "Sounds\\multi23", 0.5f);

            metalic = new Sound();
            metalic.load(content, "Sounds\\WeirdMetalicSelect");
            
            inflate = new Sound();
            inflate.load(content, "Sounds\\fastInflate");
            // A pitch of 0.25 raises this sound a little above its recorded pitch.
            inflate.instance.Pitch = 0.25f;

            vacuum = new Sound();
            vacuum.load(content, "Sounds\\wind2");

            electronicSurge = new Sound();
            electronicSurge.load(content, "Sounds\\boltCrash");

            glassCrack = new Sound();
            glassCrack.load(content, "Sounds\\Crash Glass Break Plate 03");
            glassBreak = new Sound();
            glassBreak.load(content, "Sounds\\Crash Bowl Break On Cement 02");
                        
            bombLanding = new Sound();
            bombLanding.load(content, "Sounds\\Explosion Military Bomb 01");

            cannonFire = new Sound();
            cannonFire.load(content, "Sounds\\Weapon Cannon Fire 01");

            ballHit = new Sound();
            ballHit.load(content, "Sounds\\Cartoon Balloon Pop 01");
            // A pitch of 1.0 is the XNA maximum, one octave above the recording.
            ballHit.instance.Pitch = 1.0f;

            fireBall = new Sound();
            fireBall.load(content, "Sounds\\fire");          

            rubberSnap = new Sound();
            rubberSnap.load(content, "Sounds\\rubbersnap01");        
        }

        /// <summary>
        /// Each Sound pauses only if it is playing. This pairs with resumeAll, which continues only
        /// paused sounds.
        /// </summary>
        public static void pauseAll()
        {
            ballHit.pause();
            fireBall.pause();
            rubberSnap.pause();
            cannonFire.pause();
            bombLanding.pause();
            glassBreak.pause();
            glassCrack.pause();
            electronicSurge.pause();
            vacuum.pause();
            inflate.pause();
            metalic.pause();
            grow.pause();
            powerBallSound.pause();
            celebrate.pause();
            whoosh.pause();
            spawn.pause();
            rewind.pause();

        }
        /// <summary>
        /// A sound that was stopped or finished before pauseAll stays silent here.
        /// </summary>
        public static void resumeAll()
        {
            ballHit.resume();
            fireBall.resume();
            rubberSnap.resume();
            cannonFire.resume();
            bombLanding.resume();
            glassBreak.resume();
            glassCrack.resume();
            electronicSurge.resume();
            vacuum.resume();
            inflate.resume();
            metalic.resume();
            grow.resume();
            powerBallSound.resume();
            celebrate.resume();
            whoosh.resume();
            spawn.resume();
            rewind.resume();

        }
        /// <summary>
        /// Stops every effect but does not touch the background song on MediaPlayer.
        /// </summary>
        public static void stopAll()
        {
            ballHit.stop();
            fireBall.stop();
            rubberSnap.stop();
            cannonFire.stop();
            bombLanding.stop();
            glassBreak.stop();
            glassCrack.stop();
            electronicSurge.stop();
            vacuum.stop();
            inflate.stop();
            metalic.stop();
            grow.stop();
            powerBallSound.stop();
            celebrate.stop();
            whoosh.stop();
            spawn.stop();
            rewind.stop();
        }
    }
}
