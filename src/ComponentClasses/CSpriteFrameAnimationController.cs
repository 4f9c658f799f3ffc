/*
 * Stores named frame animations as lists of source rectangles, steps through them using elapsed
 * game time, and plays sound cues tied to particular frames. Frames and sound callbacks are added
 * per animation name. PlayAnim or PlayAnimFromFrame then selects the current animation and resets
 * its timer. Update advances one frame whenever the accumulated time reaches FrameTime, wrapping
 * when looping or holding on the last frame when not. Source yields the rectangle to draw, falling
 * back to DefaultFrame when the current name has no frames. Sound cues go through CSoundManager
 * when an animation starts and whenever the frame changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Schema;
using System.Xml;
using SOLVEBEX.Sound;

#region members and properties
namespace SOLVEBEX.ComponentClasses
{
    #region CAnimSoundCallbackData

    //
    // CAnimSoundCallbackData
    // Structure used as data stored to know when to play a sound effect during an animation
    //
    public class CAnimSoundCallbackData
    {
        /// <summary>
        /// Frame index compared against the controller's current frame to decide when the cue
        /// plays.
        /// </summary>
        private int m_FrameNumber;
        public int FrameNumber
        {
            get { return m_FrameNumber; }
            set { m_FrameNumber = value; }
        }

        public string SoundName
        {
            get { return m_SoundCueName; }
            set { m_SoundCueName = value; }
        }
        private string m_SoundCueName = "";

        public CAnimSoundCallbackData()
        { }

        public CAnimSoundCallbackData(int frame, string sound)
        {
            m_FrameNumber = frame;
            m_SoundCueName = sound;
        }
    }

    #endregion CAnimSoundCallbackData

    /// <summary>
    /// Owns the frame lists and the playback state for one animated sprite.
    /// </summary>
    public class CSpriteFrameAnimationController
    {
        /// <summary>
        /// Frame rectangles per animation name, in playing order. A frame's index in its list is
        /// its frame number.
        /// </summary>
        public CSerializableDictionary<string, List<Rectangle>> m_Anims = new CSerializableDictionary<string, List<Rectangle>>();
        /// <summary>
        /// Sound callbacks per animation name. Several callbacks may share a frame, and every
        /// matching one plays.
        /// </summary>
        public CSerializableDictionary<string, List<CAnimSoundCallbackData>> m_AnimSoundCallbacks = new CSerializableDictionary<string, List<CAnimSoundCallbackData>>();

        private int m_CurrentFrame;
        /// <summary>
        /// Seconds spent on the current frame so far. It is reset to zero on every frame change and
        /// on every PlayAnim.
        /// </summary>
        public float m_TimeForCurrentFrame;
        /// <summary>
        /// Seconds each frame is shown before Update moves on.
        /// </summary>
        public float m_FrameTime = 0.1f;
        /// <summary>
        /// Returned by Source while the current animation name has no frames registered.
        /// </summary>
        public Rectangle m_DefaultFrame = new Rectangle(0, 0, 1, 1);
        public bool m_LoopAnim = true;        
        public string m_CurrentAnim;

        #region Accessors

        public Rectangle Source
        {
            get
            {
                if (m_Anims.ContainsKey(m_CurrentAnim))
                {
                    // Indexes the current animation's frame list by the current frame number.
                    return m_Anims[m_CurrentAnim][m_CurrentFrame];
                }
                
                return m_DefaultFrame;
            }
        }

        public float FrameTime
        {
            get { return m_FrameTime; }
            // Negative values clamp to 0. With 0, Update advances a frame on every call.
            set { m_FrameTime = MathHelper.Max(0, value); }
        }

        public int CurrentFrame
        {
            get { return m_CurrentFrame; }
        }

        public Rectangle DefaultFrame
        {
            get { return m_DefaultFrame; }
            set { m_DefaultFrame = value; }
        }

        /// <summary>
        /// Index of the final frame, or 0 when the current animation is unknown.
        /// </summary>
        private int LastFrame
        {
            get
            {
                if (m_Anims.ContainsKey(m_CurrentAnim))
                {
                    return m_Anims[m_CurrentAnim].Count - 1;
                }

                return 0;
            }
        }

        private bool HasValidAnim()
        {
            return m_Anims.ContainsKey(m_CurrentAnim);
        }

        #endregion

        #endregion // members and properties


        #region methods

        /// <summary>
        /// Creates the list the first time a name is used, so frames append in call order. For
        /// example, three calls for "run" give frames 0, 1 and 2.
        /// </summary>
        public void AddFrame(string anim_name, Rectangle rect)
        {
            if (!m_Anims.ContainsKey(anim_name))
            {
                m_Anims.Add(anim_name, new List<Rectangle>());
            }
            m_Anims[anim_name].Add(rect);
        }

        /// <summary>
        /// Registers a cue to play when the named animation reaches the given frame. Duplicates are
        /// kept and play together.
        /// </summary>
        public void AddSoundCallback(string anim_name, int frame, string sound_name)
        {
            if (!m_AnimSoundCallbacks.ContainsKey(anim_name))
            {
                m_AnimSoundCallbacks.Add(anim_name, new List<CAnimSoundCallbackData>());
            }

            m_AnimSoundCallbacks[anim_name].Add(new CAnimSoundCallbackData(frame, sound_name));
        }

        /// <summary>
        /// Restarts from frame zero even if the same animation is already playing. Passing false
        /// skips the frame-zero sound check.
        /// </summary>
        public void PlayAnim(string anim_name, bool loop, bool check_for_sound_callback_on_frame_zero = true)
        {
            m_CurrentAnim = anim_name;
            m_CurrentFrame = 0;
            m_TimeForCurrentFrame = 0;
            m_LoopAnim = loop;

            if (check_for_sound_callback_on_frame_zero)
            {
                PlaySoundIfCallbackOnThisFrame();
            }
        }

        public void PlayAnimFromFrame(string anim_name, bool loop, int starting_frame)
        {
            // Calls PlayAnim with the sound check off, so frame zero's cues do not play before the
            // jump to the starting frame.
            PlayAnim(anim_name, loop, false);
            m_CurrentFrame = starting_frame;
            // Runs after the frame is set, so the starting frame's cues are the ones played.
            PlaySoundIfCallbackOnThisFrame();
        }

        private void PlaySoundIfCallbackOnThisFrame()
        {
            if (m_AnimSoundCallbacks.ContainsKey(m_CurrentAnim))
            {
                foreach (CAnimSoundCallbackData data in m_AnimSoundCallbacks[m_CurrentAnim])
                {
                    // Callbacks whose cue name is empty are skipped.
                    if (data.FrameNumber == m_CurrentFrame && data.SoundName != "")
                    {
                        CSoundManager.PlayCueStatic(data.SoundName, false);
                    }
                }
            }
        }

        /// <summary>
        /// Also true when no valid animation is selected. For a looping animation it is true only
        /// while the last frame is showing.
        /// </summary>
        public bool IsCurrentAnimFinished()
        {
            return !HasValidAnim() || (m_CurrentFrame == m_Anims[m_CurrentAnim].Count - 1);
        }

        public void Update(GameTime game_time)
        {
            // update animation frame
            float time = (float)game_time.ElapsedGameTime.TotalSeconds;

            // Time keeps accumulating even with no valid animation. PlayAnim clears it when an
            // animation is chosen.
            m_TimeForCurrentFrame += time;

            if (m_TimeForCurrentFrame >= FrameTime && HasValidAnim())
            {
                // A non-looping animation holds on its last frame. The timer then keeps growing,
                // but the frame no longer changes.
                if (m_LoopAnim || m_CurrentFrame < LastFrame)
                {
                    int old_frame = m_CurrentFrame;
                    // Advances only one frame per call, even if the elapsed time covers several
                    // frame times, because the timer is reset to 0 rather than reduced. For
                    // example, with 4 frames looping, frame 3 becomes (3 + 1) % 4 = 0.
                    m_CurrentFrame = (m_CurrentFrame + 1) % m_Anims[m_CurrentAnim].Count;
                    m_TimeForCurrentFrame = 0;

                    // if we've changed to a different frame, we can play a sound is there is one associated with this new frame
                    if (old_frame != m_CurrentFrame)
                    {
                        PlaySoundIfCallbackOnThisFrame();
                    }
                }
            }
        }

        #region IXmlSerializable Members--dummies for the recursive serialization of a listpermits

        /// <summary>
        /// GetSchema returns null, and ReadXml and WriteXml leave the reader and writer untouched.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {

        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {

        }

        #endregion
        #endregion // methods

    }
}
