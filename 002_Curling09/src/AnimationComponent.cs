using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using dadooGames.UI;

namespace Curling09
{
    /// <summary>
    /// Loops through the frames of a sprite sheet cut into cells of the given frame size, advancing
    /// one frame each time more than the frame's delay has passed since the last step.
    /// </summary>
    public class AnimationComponent : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Texture2D texture;
        string texturePath;
        int[] frameTiming;
        int frame;
        int width;
        int height;
        SpriteSheetData frameData;
        TimeSpan lastGameTime;
        bool paused;
        int numFrames;

        public Vector2 Position { get; set; }
        public bool Loop { get; set; }

        /// <summary>
        /// Time in Milliseconds.
        /// </summary>
        public int FrameDelay { get; set; }

        public AnimationComponent(Game game, string textureName, int frameWidth, int frameHeight)
            : base(game)
        {
            paused = true;
            FrameDelay = 66;
            width = frameWidth;
            height = frameHeight;
            texturePath = textureName;
        }

        /// <summary>
        /// Starts playing the animation. If the animation
        /// is paused, then it starts from the first frame.
        /// </summary>
        public void Play()
        {
            if (paused)
            {
                frame = 0;
            }
            paused = false;
        }

        /// <summary>
        /// Pause the animation. Calling Play will make the
        /// animation restart from the beginning.
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Stops the animation. Calling play will make the
        /// animation restart from the beginning.
        /// </summary>
        public void Stop()
        {
            paused = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            texture = Game.Content.Load<Texture2D>(texturePath);
            frameData = new SpriteSheetData(texture, width, height);
            
            numFrames = frameData.Count;
            frameTiming = new int[numFrames];
            for (int i = 0; i < frameTiming.Length; i++)
            {
                // Every frame gets the same delay, read once here, so changing FrameDelay after
                // content has loaded has no effect on timing.
                frameTiming[i] = FrameDelay;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!paused)
            {
                // Update runs before LoadContent has filled frameTiming would fail here, so Play
                // must not take effect before content loads.
                int currentFrameTime = frameTiming[frame];
                // The gap is measured from the last frame change, not from Play, so after a long
                // pause the first frame can advance on the very next update.
                if ((gameTime.TotalGameTime - lastGameTime).TotalMilliseconds > currentFrameTime)
                {
                    // Without Loop the animation holds on the last frame and pauses, so a later
                    // Play restarts from frame 0.
                    if (!Loop && frame == numFrames - 1)
                    {
                        paused = true;
                    }
                    else
                    {
                        // increment for next frame
                        frame = (frame + 1) % numFrames;
                    }
                    lastGameTime = gameTime.TotalGameTime;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The device states are restored after End, so this sprite batch does not disturb 3D
            // drawing done by other components.
            BlendState blendState = GraphicsDevice.BlendState;
            DepthStencilState depthStencilState = GraphicsDevice.DepthStencilState;
            RasterizerState rasterizerState = GraphicsDevice.RasterizerState;
            SamplerState samplerState = GraphicsDevice.SamplerStates[0];
            spriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.NonPremultiplied
                );

            spriteBatch.Draw(texture, Position, frameData[frame], Color.White);

            spriteBatch.End();
            GraphicsDevice.BlendState = blendState;
            GraphicsDevice.DepthStencilState = depthStencilState;
            GraphicsDevice.RasterizerState = rasterizerState;
            GraphicsDevice.SamplerStates[0] = samplerState;
        }
    }
}
