/*
 * Keeps a trail as a triangle strip of vertex pairs, one pair per emitted position, and renders it
 * with the Trail effect. Load builds the effect parameters and the vertex array, Reset starts a
 * new trail, Emit appends pairs until the buffer is full, and Draw draws the strip once at least
 * two pairs exist. The direction between the first two positions sets the effect's up and right
 * axes for the whole trail. Draw pushes camera matrices and time every frame, but colors and TTL
 * only after they change.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using dadooGames;

namespace Curling09
{
    public class TrailParticleSystem : DrawableGameComponent
    {
        private Color startColor;
        /// <summary>
        /// The HasChanged flags let Draw upload a value to the effect only after its setter has
        /// run.
        /// </summary>
        private bool startColorHasChanged;

        private Color endColor;
        private bool endColorHasChanged;

        private float ttl;
        private bool ttlHasChanged;

        private VertexDeclaration vertexDeclaration;

        private ContentManager content;

        /// <summary>
        /// Two vertices per emitted position, at 2 * i and 2 * i + 1, one built with the left flag
        /// true and one with it false.
        /// </summary>
        private TrailParticleVertex[] vertices;

        /// <summary>
        /// numParticles is the pair capacity; freeIndex is both the number of pairs filled so far
        /// and the next slot to fill.
        /// </summary>
        private int numParticles;
        private int freeIndex;

        private Effect effect;
        private EffectParameter paramView;
        private EffectParameter paramProjection;
        private EffectParameter paramGameTime;
        private EffectParameter paramTTL;
        private EffectParameter paramUpAxis;
        private EffectParameter paramRightAxis;
        private EffectParameter paramStartColor;
        private EffectParameter paramEndColor;

        /// <summary>
        /// First emitted position, kept only to get the direction to the second one.
        /// </summary>
        Vector3 initialPosition;

        /// <summary>
        /// Must be set before Draw, which reads View and Projection from it every frame.
        /// </summary>
        public ICameraService Camera
        {
            get; set;
        }

        /// <summary>
        /// Setting a value before Load is fine, because LoadContent pushes all three current values
        /// and clears the flags.
        /// </summary>
        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; startColorHasChanged = true; }
        }

        public Color EndColor
        {
            get { return endColor; }
            set { endColor = value; endColorHasChanged = true; }
        }

        public float TTL
        {
            get { return ttl; }
            set { ttl = value; ttlHasChanged = true; }
        }

        public TrailParticleSystem(Game game, ContentManager contentManager, int maxParticles)
            : base(game)
        {
            // Capacity is maxParticles + 1 pairs: 10 gives room for 11 positions, which Draw turns
            // into 20 triangles.
            numParticles = maxParticles + 1;
            content = contentManager;

            freeIndex = 0;
            // Default lifetime of 1; the field is set directly because LoadContent sends it to the
            // effect anyway.
            ttl = 1f;
        }

        /// <summary>
        /// Only rewinds freeIndex without clearing the vertex array, so old pairs are overwritten
        /// as new ones arrive and Draw ignores them meanwhile. The up and right axes keep their old
        /// values until the second Emit of the new trail.
        /// </summary>
        public void Reset()
        {
            initialPosition = Vector3.Zero;
            freeIndex = 0;
        }

        public void Emit(GameTime gameTime, Vector3 position)
        {
            if (freeIndex == 0)
                initialPosition = position;
            else
                if (freeIndex == 1)
            {
                // At the second position the travel direction becomes UpAxis, and RightAxis is
                // that direction turned -90 degrees about Y: Forward (0, 0, -1) becomes Right (1,
                // 0, 0), matching the axes set in LoadContent.
                Vector3 upAxis = Vector3.Normalize(position - initialPosition);
                this.paramUpAxis.SetValue(upAxis);

                Matrix rotation90 = Matrix.CreateRotationY(-MathHelper.PiOver2);
                Vector3 rightAxis = Vector3.TransformNormal(upAxis, rotation90);
                this.paramRightAxis.SetValue(rightAxis);
            }

            // Once every pair is used, further positions are dropped until Reset.
            if (this.freeIndex < this.numParticles)
            {
                // Seconds since game start, the same clock that Draw passes as GameTime, so the
                // effect can compare the two.
                float currentTime = (float)gameTime.TotalGameTime.TotalSeconds;

                // Both vertices of a pair share the same position and time; only their left/right
                // flag differs.
                vertices[freeIndex * 2].Position = position;
                vertices[freeIndex * 2].StartTime = currentTime;

                vertices[freeIndex * 2 + 1].Position = position;
                vertices[freeIndex * 2 + 1].StartTime = currentTime;

                freeIndex++;
            }
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public void Load()
        {
            // Call this before Emit or Draw, as both use the parameters and vertices created in
            // LoadContent.
            base.Initialize();
            LoadContent();
        }

        /// <summary>
        /// Loads graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Clone gives this system its own parameter values, since ContentManager hands back
            // one shared instance per asset name.
            effect = content.Load<Effect>("Particles\\Trail").Clone();

            paramView = effect.Parameters["View"];
            paramProjection = effect.Parameters["Projection"];
            paramGameTime = effect.Parameters["GameTime"];
            paramStartColor = effect.Parameters["StartColor"];
            paramEndColor = effect.Parameters["EndColor"];
            paramTTL = effect.Parameters["TTL"];
            paramUpAxis = effect.Parameters["UpAxis"];
            paramRightAxis = effect.Parameters["RightAxis"];

            // These axes are used until the second Emit replaces them.
            paramUpAxis.SetValue(Vector3.Forward);
            paramRightAxis.SetValue(Vector3.Right);

            paramStartColor.SetValue(startColor.ToVector4());
            startColorHasChanged = false;

            paramEndColor.SetValue(endColor.ToVector4());
            endColorHasChanged = false;

            paramTTL.SetValue(ttl);
            ttlHasChanged = false;

            InitializeVertices();
        }

        private void InitializeVertices()
        {
            // Every pair starts at the origin with its left/right flag set; Emit later fills in
            // the position and start time.
            vertices = new TrailParticleVertex[numParticles * 2];

            TrailParticleVertex leftVertex = new TrailParticleVertex(Vector3.Zero, true);
            TrailParticleVertex rightVertex = new TrailParticleVertex(Vector3.Zero, false);

            int k = 0;
            for (int i = 0; i < numParticles; i++)
            {
                vertices[k++] = leftVertex;
                vertices[k++] = rightVertex;
            }

            vertexDeclaration = new VertexDeclaration(
                TrailParticleVertex.VertexElements);
        }

        public override void Draw(GameTime gameTime)
        {
            // A strip needs two pairs, that is four vertices, to form any triangle.
            if (this.freeIndex < 2)
                return;

            // Non-premultiplied blending handles the colors' alpha, and no culling lets the strip
            // show from either side.
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            paramView.SetValue(Camera.View);
            paramProjection.SetValue(Camera.Projection);
            paramGameTime.SetValue((float)gameTime.TotalGameTime.TotalSeconds);
            if (startColorHasChanged)
            {
                paramStartColor.SetValue(startColor.ToVector4());
                startColorHasChanged = false;
            }

            if (endColorHasChanged)
            {
                paramEndColor.SetValue(endColor.ToVector4());
                endColorHasChanged = false;
            }

            if (ttlHasChanged)
            {
                paramTTL.SetValue(ttl);
                ttlHasChanged = false;
            }

            effect.CurrentTechnique.Passes[0].Apply();

            // A strip of 2 * freeIndex vertices yields 2 * freeIndex - 2 triangles: 3 pairs give 6
            // vertices and 4 triangles.
            GraphicsDevice.DrawUserPrimitives<TrailParticleVertex>(
                    PrimitiveType.TriangleStrip, vertices, 0, this.freeIndex * 2 - 2, vertexDeclaration);

            // The blend state is set back to opaque for whatever draws next.
            GraphicsDevice.BlendState = BlendState.Opaque;
        }
    }
}
