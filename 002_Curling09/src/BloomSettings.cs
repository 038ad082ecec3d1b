namespace Curling09
{
    /// <summary>
    /// Class controlling the postprocessing settings for a particular visual style.
    /// Different PostprocessSettings instances can be used alongside a single
    /// Postprocessor component to implement a variety of different effects.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// Controls how bright a pixel needs to be before it will bloom.
        /// Zero makes everything bloom equally, while higher values select
        /// only brighter colors. Somewhere between 0.25 and 0.5 is good.
        /// </summary>
        public float Threshold;

        /// <summary>
        /// Controls how much blurring is applied to the bloom image.
        /// The typical range is from 1 up to 10 or so.
        /// </summary>
        public float BlurAmount;

        /// <summary>
        /// Controls the amount of the bloom and base images that
        /// will be mixed into the final scene. Range 0 to 1.
        /// </summary>
        public float BloomIntensity, BaseIntensity;

        /// <summary>
        /// Independently controls the color saturation for the bloom and
        /// base images. Zero is totally desaturated, 1.0 leaves saturation
        /// unchanged, while higher values increase the saturation level.
        /// </summary>
        public float BloomSaturation, BaseSaturation;
        

        /// <summary>
        /// Every field starts at zero. With both intensities zero, neither image is mixed into the
        /// scene.
        /// </summary>
        public BloomSettings()
        {
        }
    }
}
