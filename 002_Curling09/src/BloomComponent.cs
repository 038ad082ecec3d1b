using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    /// <summary>
    /// Bloom post-process over what has been drawn so far this frame: the bright parts are
    /// extracted into a half-size target, blurred horizontally and vertically, and combined with
    /// the scene back onto the screen, as Settings describe.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        SpriteBatch spriteBatch;

        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;

        Texture2D resolveTarget;
        Color[] backBufferData;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        /// <summary>
        /// The bloom settings; every field starts at zero until the owner sets it.
        /// </summary>
        public BloomSettings Settings { get; private set; }

        public BloomComponent(Game game)
            : base(game)
        {
            Settings = new BloomSettings();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect = Game.Content.Load<Effect>("Effects/Bloom/BloomExtract");
            bloomCombineEffect = Game.Content.Load<Effect>("Effects/Bloom/BloomCombine");
            gaussianBlurEffect = Game.Content.Load<Effect>("Effects/Blur/Gaussian");

            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;
            SurfaceFormat format = GraphicsDevice.PresentationParameters.BackBufferFormat;

            // The scene is copied from the back buffer at full size; the bloom works at half size,
            // which also widens the blur.
            resolveTarget = new Texture2D(GraphicsDevice, width, height, false, format);
            backBufferData = new Color[width * height];

            renderTarget1 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, false, format, DepthFormat.None);
        }

        /// <summary>
        /// Releases the textures and targets LoadContent made; the effects belong to Game.Content.
        /// </summary>
        public void DisposeContent()
        {
            spriteBatch.Dispose();
            resolveTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            // Copies what has been drawn so far this frame, so this must be called after the scene
            // it blooms.
            GraphicsDevice.GetBackBufferData(backBufferData);
            resolveTarget.SetData(backBufferData);

            // Pass 1: only the parts brighter than the threshold.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.Threshold);
            DrawFullscreenQuad(resolveTarget, renderTarget1, bloomExtractEffect);

            // Passes 2 and 3: blur horizontally, then vertically.
            GaussianBlurComponent.SetBlurEffectParameters(1.0f / (float)renderTarget1.Width, 0, gaussianBlurEffect, Settings.BlurAmount);
            DrawFullscreenQuad(renderTarget1, renderTarget2, gaussianBlurEffect);

            GaussianBlurComponent.SetBlurEffectParameters(0, 1.0f / (float)renderTarget1.Height, gaussianBlurEffect, Settings.BlurAmount);
            DrawFullscreenQuad(renderTarget2, renderTarget1, gaussianBlurEffect);

            // Pass 4: the blurred bloom over the scene, back onto the screen.
            GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;
            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            parameters["BaseTexture"].SetValue(resolveTarget);

            Viewport viewport = GraphicsDevice.Viewport;
            DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height, bloomCombineEffect);
        }

        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(renderTarget);
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
            GraphicsDevice.SetRenderTarget(null);
        }

        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            // Opaque: each pass replaces its target fully.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }
    }
}
