/*
 * Blurs the frame already drawn to the back buffer in two separable passes. Each Draw copies the
 * back buffer to the CPU and uploads it into resolveTarget. A horizontal Gaussian pass then
 * renders into renderTarget1, and a vertical pass draws that result back onto the back buffer at
 * viewport size. Each pass uses its own effect instance, whose sample weights and offsets are set
 * once in LoadContent. BlurAmount therefore only counts if it is set before content loads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
  public class GaussianBlurComponent : DrawableGameComponent
  {
    SpriteBatch spriteBatch;

    Effect horizontalEffect;
    Effect verticalEffect;

    Texture2D resolveTarget;
    RenderTarget2D renderTarget1;
    Color[] backBufferData;

    public float BlurAmount { get; set; }

    public GaussianBlurComponent(Game game)
      : base(game)
    {
    }

    protected override void LoadContent()
    {
      spriteBatch = new SpriteBatch(GraphicsDevice);

      horizontalEffect = Game.Content.Load<Effect>("Effects/Blur/Gaussian");
      // A clone gets its own parameter values, so the horizontal and vertical passes can keep
      // different offsets in the same shader.
      verticalEffect = horizontalEffect.Clone();

      int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
      int height = GraphicsDevice.PresentationParameters.BackBufferHeight;
      SurfaceFormat format = GraphicsDevice.PresentationParameters.BackBufferFormat;

      // Both the staging texture and the pixel array match the back buffer size and format, so
      // GetBackBufferData and SetData can copy whole frames.
      resolveTarget = new Texture2D(GraphicsDevice, width, height, false, format);
      backBufferData = new Color[width * height];

      renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);

      SetBlurEffectParameters(1.0f / (float)width, 0, horizontalEffect, BlurAmount);
      SetBlurEffectParameters(0, 1.0f / (float)height, verticalEffect, BlurAmount);
    }

    protected override void UnloadContent()
    {
      resolveTarget.Dispose();
      renderTarget1.Dispose();
    }

    public override void Draw(GameTime gameTime)
    {
      // The finished frame goes through system memory: it is read from the back buffer, then
      // uploaded as a texture the first pass can sample.
      GraphicsDevice.GetBackBufferData(backBufferData);
      resolveTarget.SetData(backBufferData);

      DrawFullscreenQuad(resolveTarget, renderTarget1, horizontalEffect);
      GraphicsDevice.SetRenderTarget(null);

      Viewport viewport = GraphicsDevice.Viewport;
      // The vertical pass samples the horizontally blurred target and writes straight to the back
      // buffer, completing the two-dimensional blur.
      DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height, verticalEffect);
    }

    void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
    {
      GraphicsDevice.SetRenderTarget(renderTarget);
      DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
      GraphicsDevice.SetRenderTarget(null);
    }

    void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
    {
      // Immediate mode is needed so the effect applied below applies to this draw; no blending
      // overwrites the target fully.
      spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
      effect.CurrentTechnique.Passes[0].Apply();
      spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
      spriteBatch.End();
    }

    internal static void SetBlurEffectParameters(float dx, float dy, Effect blurEffect, float blurAmount)
    {
      EffectParameter weightsParameter, offsetsParameter;

      weightsParameter = blurEffect.Parameters["SampleWeights"];
      offsetsParameter = blurEffect.Parameters["SampleOffsets"];

      // The shader's SampleWeights array length sets how many taps are computed; the offsets array
      // is assumed to be the same length.
      int sampleCount = weightsParameter.Elements.Count;
      float[] sampleWeights = new float[sampleCount];
      Vector2[] sampleOffsets = new Vector2[sampleCount];

      sampleWeights[0] = ComputeGaussian(0, blurAmount);
      sampleOffsets[0] = new Vector2(0);

      float totalWeights = sampleWeights[0];

      // Index 0 is the centre tap, and each loop fills a mirrored pair. With 15 samples, 7 pairs
      // fill indices 1 to 14 at ±1.5, ±3.5 and so on, up to ±13.5 texels, scaled by dx or dy.
      for (int i = 0; i < sampleCount / 2; i++)
      {
        float weight = ComputeGaussian(i + 1, blurAmount);

        sampleWeights[i * 2 + 1] = weight;
        sampleWeights[i * 2 + 2] = weight;

        totalWeights += weight * 2;

        float sampleOffset = i * 2 + 1.5f;
        Vector2 delta = new Vector2(dx, dy) * sampleOffset;

        sampleOffsets[i * 2 + 1] = delta;
        sampleOffsets[i * 2 + 2] = -delta;
      }

      // Dividing by the total makes the weights sum to 1, so the blur keeps overall brightness.
      // This also cancels ComputeGaussian's constant leading factor.
      for (int i = 0; i < sampleWeights.Length; i++)
      {
        sampleWeights[i] /= totalWeights;
      }

      weightsParameter.SetValue(sampleWeights);
      offsetsParameter.SetValue(sampleOffsets);
    }

    static float ComputeGaussian(float n, float theta)
    {
      // BlurAmount acts as theta here and must be nonzero, because zero makes both factors divide
      // by zero.
      return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
    }
  }
}
