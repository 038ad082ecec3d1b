using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Curling09.AI;

namespace Curling09
{
    /// <summary>
    /// Represents the settings for the game.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Occurs when the sound effect volume changes.
        /// </summary>
        public event EventHandler SoundEffectVolumeChanged;

        /// <summary>
        /// Gets or sets the volume of the sound effects.
        /// </summary>
        public float? SoundEffectVolume
        {
            get { return this.soundEffectVolume; }
            set
            {
                var oldValue = this.soundEffectVolume;
                // Values are clamped to the range 0 to 1, so 1.5 is stored as 1. Null is kept as
                // it is, meaning the value is not set.
                this.soundEffectVolume = value.HasValue ? MathHelper.Clamp(value.Value, 0f, 1f) : (float?)null;

                // The event is raised only when the stored value actually changes, so setting 2
                // while the volume is already 1 does not raise it.
                if (oldValue != this.soundEffectVolume)
                {
                    if (this.SoundEffectVolumeChanged != null)
                        this.SoundEffectVolumeChanged(this, EventArgs.Empty);
                }
            }
        }
        float? soundEffectVolume;

        /// <summary>
        /// Occurs when the music volume has changed.
        /// </summary>
        public event EventHandler MusicVolumeChanged;

        /// <summary>
        /// Gets or sets the volume of the music.
        /// </summary>
        public float? MusicVolume
        {
            get { return this.musicVolume; }
            set
            {
                var oldValue = this.musicVolume;
                // The same clamping and null rules as the sound effect volume apply here.
                this.musicVolume = value.HasValue ? MathHelper.Clamp(value.Value, 0f, 1f) : (float?)null;

                if (oldValue != this.musicVolume)
                {
                    if (this.MusicVolumeChanged != null)
                        this.MusicVolumeChanged(this, EventArgs.Empty);
                }
            }
        }
        float? musicVolume;

        /// <summary>
        /// Gets or sets the default skill level of computer players.
        /// </summary>
        public SkillLevel? DefaultSkillLevel { get; set; }

        /// <summary>
        /// Gets or sets the controller options.
        /// </summary>
        public ControllerOptions Controller { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to visually assist the user when possible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if visual assistance should be provided when possible; otherwise, <c>false</c>.
        /// </value>
        public bool? VisualAssistance { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        public Options()
        {
            // Controller options are never null on a new instance, but the other settings start as
            // null.
            this.Controller = new Curling09.ControllerOptions();
        }
    }
}
