/*
 * Builds and draws the ice sheet as a stack of flat textured quads: a tiled base surface and, over
 * it, decals for the two houses, the line markings, the foot areas, the middle section and a logo.
 * LoadContent reads the sheet dimensions in meters, converts them to world units and places the
 * quads along negative Z, with the near end of the sheet at Z 0 and the far end at minus the sheet
 * length. GraphicsDevice, Content and MatchSheet must be set before LoadContent, and LoadContent
 * must run before Draw. Dispose releases each quad.
 */
using System;
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class IceModel : IDisposable
    {
        private Quad surface;
        private Quad farHouse;
        private Quad farLines;
        private Quad farFoot;
        private Quad nearHouse;
        private Quad nearLines;
        private Quad nearFoot;
        private Quad middleLines;
        private Quad overlay;
        private Quad logoLeft;

        public GraphicsDevice GraphicsDevice { get; set; }
        public ContentManager Content { get; set; }
        public Data.Sheet.SheetDimensions MatchSheet { get; set; }

        public void LoadContent()
        {
            var sheetLength = Conversions.MetersToUnits(this.MatchSheet.Length);
            var sheetWidth = Conversions.MetersToUnits(this.MatchSheet.Width);

            #region surface
            this.surface = new Quad(this.GraphicsDevice);
            this.surface.Scale = new Vector3(sheetWidth, 0, sheetLength);
            // The surface is centred at half the sheet length, so it runs from Z 0 to minus the
            // sheet length.
            this.surface.Position = new Vector3(0, 0, -sheetLength / 2);
            this.surface.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            this.surface.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/base");
            // Repeats the base texture 4 times across the sheet and 37.5 times along it.
            this.surface.TextureScale = new Vector2(4.0f, 37.5f);
            #endregion surface
            #region far house
            this.farHouse = new Quad(this.GraphicsDevice);
            this.farHouse.MaxAnisotropy = 4;
            this.farHouse.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/rings-blue-red");
            this.farHouse.Scale = new Vector3(Conversions.MetersToUnits(Data.Sheet.SheetDimensions.TwelveFoot), 0, Conversions.MetersToUnits(Data.Sheet.SheetDimensions.TwelveFoot));
            // The far house is centred at the tee measured from the far end: the sheet length
            // minus foot line to back line, minus back line to tee line.
            this.farHouse.Position = new Vector3(0, 0, -Conversions.MetersToUnits(this.MatchSheet.Length - this.MatchSheet.FootLineToBackLine - this.MatchSheet.BackLineToTeeLine));
            this.farHouse.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            #endregion far house
            #region near house
            this.nearHouse = new Quad(this.GraphicsDevice);
            this.nearHouse.MaxAnisotropy = 8;
            this.nearHouse.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/rings-red-blue");
            this.nearHouse.Scale = this.farHouse.Scale;
            // Mirrors the far house: here the tee lies foot line to back line plus back line to
            // tee line from Z 0.
            this.nearHouse.Position = new Vector3(0, 0, -Conversions.MetersToUnits(this.MatchSheet.FootLineToBackLine + this.MatchSheet.BackLineToTeeLine));
            this.nearHouse.Rotation = this.farHouse.Rotation;
            #endregion near house
            #region Sheet Overlay
            this.overlay = new Quad(this.GraphicsDevice);
            this.overlay.MaxAnisotropy = 8;
            // Shares the surface's scale, position and rotation, but tiles its texture 10 by 100.
            this.overlay.Scale = this.surface.Scale;
            this.overlay.Position = this.surface.Position;
            this.overlay.Rotation = this.surface.Rotation;
            this.overlay.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/overlay");
            this.overlay.TextureScale = new Vector2(10, 100);
            #endregion Sheet Overlay
            #region Logo
            this.logoLeft = new Quad(this.GraphicsDevice);
            this.logoLeft.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/dadooGames");
            this.logoLeft.MaxAnisotropy = 8;
            // Keeps the logo's proportions: the depth is 4 units and the width is 4 times the
            // texture's width over height, so a 512 by 256 texture gives 8 by 4.
            var aspectRatio = (float)this.logoLeft.DiffuseTexture.Width / (float)this.logoLeft.DiffuseTexture.Height;
            this.logoLeft.Scale = new Vector3(4.0f * aspectRatio, 0, 4.0f);
            // X puts the logo's outer edge 3 units inside the sheet side at positive half width. Z
            // puts its centre 5 units beyond the far edge of the far house, since Scale.Y is 0.
            this.logoLeft.Position = new Vector3((Conversions.MetersToUnits(this.MatchSheet.HalfWidth) - this.logoLeft.Scale.X / 2 - 3),
                0, this.farHouse.Position.Z - (this.farHouse.Scale.Z / 2) - (-this.logoLeft.Scale.Y) - 5);
            this.logoLeft.Rotation = this.surface.Rotation;
            #endregion
            // PlayArea is read from the match manager, so that manager must exist when LoadContent
            // runs.
            var playArea = ScreenManager.Current.MatchManager.PlayArea;

            #region far lines
            this.farLines = new Quad(this.GraphicsDevice);
            this.farLines.MaxAnisotropy = 8;
            this.farLines.Scale = new Vector3(sheetWidth, 0, sheetWidth * 2);
            // The far lines span two sheet widths, with the near edge at minus the play area's Y
            // and the quad extending farther down the sheet.
            this.farLines.Position = new Vector3(0, 0, -playArea.Y - sheetWidth);
            this.farLines.Rotation = this.surface.Rotation;
            this.farLines.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/far-lines");
            #endregion far lines
            #region near lines
            this.nearLines = new Quad(this.GraphicsDevice);
            this.nearLines.MaxAnisotropy = 8;
            this.nearLines.Scale = this.farLines.Scale;
            // With footLineToHogLine as F and sheet width as W, the centre is at -F + W, so the
            // quad covers Z from -F + 2W to -F.
            this.nearLines.Position = new Vector3(0, 0, -Conversions.MetersToUnits(this.MatchSheet.FootLineToBackLine + this.MatchSheet.BackLineToTeeLine + this.MatchSheet.TeeLineToHogLine) + sheetWidth);
            this.nearLines.Rotation = this.farLines.Rotation;
            this.nearLines.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/near-lines");
            #endregion near lines
            #region middle lines
            this.middleLines = new Quad(this.GraphicsDevice);
            this.middleLines.MaxAnisotropy = 8;
            this.middleLines.Position = new Vector3(0, 0, -sheetLength / 2);
            // The length is the sheet length minus the foot-line-to-hog-line distance at both
            // ends, so when centred on the sheet the quad reaches between the two hog-line
            // distances.
            this.middleLines.Scale = new Vector3(sheetWidth, 0, Conversions.MetersToUnits(this.MatchSheet.Length - (this.MatchSheet.FootLineToBackLine + this.MatchSheet.BackLineToTeeLine + this.MatchSheet.TeeLineToHogLine) * 2));
            this.middleLines.Rotation = this.farLines.Rotation;
            this.middleLines.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/center-lines");
            // Repeats the centre-line texture 18.5 times along that length.
            this.middleLines.TextureScale = new Vector2(1, 18.5f);
            #endregion middle lines
            var footLineToHogLine = Conversions.MetersToUnits(this.MatchSheet.FootLineToBackLine + this.MatchSheet.BackLineToTeeLine + this.MatchSheet.TeeLineToHogLine);
            #region near foot
            this.nearFoot = new Quad(this.GraphicsDevice);
            this.nearFoot.MaxAnisotropy = 8;
            // Fills the gap from Z 0 to where the near lines begin: its length is F - 2W and it is
            // centred at half that, so it covers Z 0 to -(F - 2W).
            this.nearFoot.Scale = new Vector3(sheetWidth, 0, footLineToHogLine - (sheetWidth * 2));
            this.nearFoot.Position = new Vector3(0, 0, -(this.nearFoot.Scale.Z / 2));
            this.nearFoot.Rotation = this.farLines.Rotation;
            this.nearFoot.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/near-foot");
            #endregion near foot
            #region far foot
            this.farFoot = new Quad(this.GraphicsDevice);
            this.farFoot.MaxAnisotropy = 8;
            this.farFoot.Scale = this.nearFoot.Scale;
            // Same size as the near foot, placed so that its far edge lies at minus the sheet
            // length.
            this.farFoot.Position = new Vector3(0, 0, -(sheetLength - this.farFoot.Scale.Z / 2));
            this.farFoot.Rotation = this.nearFoot.Rotation;
            this.farFoot.DiffuseTexture = this.Content.Load<Texture2D>("Models/Ice/far-foot");
            #endregion far foot
        }

        public void Draw(ICameraService camera)
        {
            this.surface.Draw(camera);

            // Depth testing is off and blending is non-premultiplied alpha, so each decal paints
            // over the surface and over those drawn before it. The order below decides what ends
            // up on top, and these device states stay set after Draw returns.
            this.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            this.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            this.nearFoot.Draw(camera);
            this.nearHouse.Draw(camera);
            this.nearLines.Draw(camera);
            this.middleLines.Draw(camera);
            this.farFoot.Draw(camera);
            this.farHouse.Draw(camera);
            this.farLines.Draw(camera);
            this.logoLeft.Draw(camera);
        }

        public void Dispose()
        {
            // Each quad is disposed and its field cleared, so a second call skips everything
            // already released.
            if (this.surface != null)
            {
                this.surface.Dispose();
                this.surface = null;
            }

            if (this.farHouse != null)
            {
                this.farHouse.Dispose();
                this.farHouse = null;
            }

            if (this.farLines != null)
            {
                this.farLines.Dispose();
                this.farLines = null;
            }

            if (this.farFoot != null)
            {
                this.farFoot.Dispose();
                this.farFoot = null;
            }

            if (this.nearHouse != null)
            {
                this.nearHouse.Dispose();
                this.nearHouse = null;
            }

            if (this.nearLines != null)
            {
                this.nearLines.Dispose();
                this.nearLines = null;
            }

            if (this.nearFoot != null)
            {
                this.nearFoot.Dispose();
                this.nearFoot = null;
            }

            if (this.middleLines != null)
            {
                this.middleLines.Dispose();
                this.middleLines = null;
            }

            if (this.overlay != null)
            {
                this.overlay.Dispose();
                this.overlay = null;
            }

            if (this.logoLeft != null)
            {
                this.logoLeft.Dispose();
                this.logoLeft = null;
            }
        }
    }
}
