/*
 * Loads every asset name the game uses through a separate ContentManager inside TestGame.Run, and
 * checks more than that each load succeeds. Each effect must expose the techniques and parameters
 * listed for it. The sprite sheets, cut at fixed cell sizes, must hold enough frames for every
 * award, medal and team colour. Model effects must be of the expected type or expose the listed
 * parameters, and the custom model types are drawn once with a camera and one light. A missing
 * asset fails as an exception from Load, and a missing part fails as an assertion message that
 * names the asset.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using dadooGames.UI;
using Curling09.AI;
using Xunit;

namespace Curling09.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Names are relative to the content root with no file extension, as ContentManager.Load
        /// expects.
        /// </summary>
        static readonly string[] Textures =
        {
            "AI/coverTemplate", "blank", "button-A", "button-B", "button-back", "button-dpad-left", "button-dpad-right",
            "button-start", "button-X", "button-Y", "controls", "controls-left", "corner-10x10", "corner-15x15",
            "Effects/Clouds/permutations", "HUD/input-sweeping", "HUD/input-sweeping-bar", "HUD/local-input",
            "HUD/local-input-overlay", "HUD/map-background", "HUD/map-broom", "HUD/map-editcursor", "HUD/map-icons",
            "HUD/map-icons-assisted", "HUD/map-stone", "HUD/map-stone-shot", "HUD/map-target", "HUD/practice-target",
            "HUD/preview-background", "HUD/preview-stone", "HUD/profile-spinner", "HUD/score-current", "HUD/score-icons",
            "HUD/score-icons-assisted", "HUD/score-shots", "HUD/song-icon", "HUD/target-target", "Intro/logo",
            "locked-awards", "Main/halo", "Main/rays-large", "Main/rays-small", "Main/snow", "Main/title",
            "Main/title-trial", "Main/trees", "medals", "Models/Broom/broom-shadow", "Models/Ice/base",
            "Models/Ice/center-lines", "Models/Ice/dadooGames", "Models/Ice/far-foot", "Models/Ice/far-lines",
            "Models/Ice/near-foot", "Models/Ice/near-lines", "Models/Ice/normal", "Models/Ice/overlay",
            "Models/Ice/rings-blue-red", "Models/Ice/rings-red-blue", "Models/Stone/stone-circle",
            "Models/Stone/stone-outline-circle", "Models/Stone/stone-outline-square", "Models/Stone/stone-outline-star",
            "Models/Stone/stone-outline-triangle", "Models/Stone/stone-shadow", "Models/Stone/stone-square",
            "Models/Stone/stone-star", "Models/Stone/stone-triangle", "Results/end-indicator", "Results/halo",
            "Results/rays-large", "Results/rays-small", "Results/trees", "spinner", "Tutorial/change-camera",
            "Tutorial/first-shot", "Tutorial/spin", "unlocked-awards",
            "Tutorial/slide1", "Tutorial/slide2", "Tutorial/slide3", "Tutorial/slide4", "Tutorial/slide5",
            "Tutorial/slide6", "Tutorial/slide7", "Tutorial/slide8", "Tutorial/slide9",
        };

        static readonly string[] Fonts =
        {
            "Fonts/default", "Fonts/font2", "Fonts/framerate", "Fonts/heading", "Fonts/information", "Fonts/larger",
            "Fonts/legal", "Fonts/menu-item", "Fonts/team-name", "HUD/log-font", "HUD/map-count-font",
            "HUD/profile-font", "HUD/score-end-font", "HUD/score-font", "HUD/song-font",
        };

        static readonly string[] Sounds =
        {
            "Intro/dadoo", "Sounds/award", "Sounds/award-progress", "Sounds/joined", "Sounds/medal", "Sounds/Menu/activate",
            "Sounds/Menu/activate-fail", "Sounds/Menu/navigate", "Sounds/Menu/option", "Sounds/stone-hard",
            "Sounds/stone-soft", "Sounds/sweep1", "Sounds/sweep2", "Sounds/timer-tick",
        };

        static readonly string[] Songs =
        {
            "Sounds/Music/intro", "Sounds/Music/song1", "Sounds/Music/song2", "Sounds/Music/song3", "Sounds/Music/song4",
        };

        // Each effect with the technique the code selects (null: the current one) and the parameters it sets.
        static readonly (string Name, string Technique, string[] Parameters)[] Effects =
        {
            ("Effects/Blur/Gaussian", null, new[] { "SampleWeights", "SampleOffsets" }),
            ("Effects/Bloom/BloomExtract", null, new[] { "BloomThreshold" }),
            ("Effects/Bloom/BloomCombine", null, new[] { "BloomIntensity", "BaseIntensity", "BloomSaturation", "BaseSaturation", "BaseTexture" }),
            ("Models/Ice/IceSurface", null, new[] { "World", "View", "Projection", "NormalTexture", "ReflectionView", "ReflectionTexture", "ReflectionStrength" }),
            ("Particles\\Trail", null, new[] { "View", "Projection", "GameTime", "StartColor", "EndColor", "TTL", "UpAxis", "RightAxis" }),
            ("Effects/Clouds/noise", "Noise", new[] { "World", "View", "Projection", "permTexture", "time", "SunColor", "numTiles", "CloudCover", "CloudSharpness" }),
            ("Effects/Depth/Depth", "LinearDepth", new[] { "World", "View", "Projection", "FarPlaneDistance" }),
        };

        /// <summary>
        /// Every asset the code loads, through a content manager of the game's own (as its screens
        /// make them) with the game's graphics device and readers: the effects hold what the code
        /// sets and selects, the sprite sheets their frames, and the models draw as the match draws them.
        /// </summary>
        [Fact]
        public void EveryAssetTheCodeUsesLoads()
        {
            TestGame.Run(game =>
            {
                // A manager separate from game.Content, so an asset already cached there cannot
                // make a missing one pass. Disposing it at the end of the using block unloads
                // everything loaded here.
                using (ContentManager content = new ContentManager(game.Services, game.Content.RootDirectory))
                {
                    foreach (string name in Textures)
                        content.Load<Texture2D>(name);
                    foreach (string name in Fonts)
                        content.Load<SpriteFont>(name);
                    foreach (string name in Sounds)
                        content.Load<SoundEffect>(name);
                    foreach (string name in Songs)
                        content.Load<Song>(name);
                    // The shot table is loaded as ShotInfoTable, so this also checks that the
                    // game's reader for that type can read the built file.
                    content.Load<ShotInfoTable>("AI/lookuptable");

                    foreach (var (name, technique, parameters) in Effects)
                    {
                        Effect effect = content.Load<Effect>(name);
                        // XNA's technique and parameter indexers return null for an unknown name
                        // rather than throwing, so each check is an assertion that carries the
                        // asset and the name in its message.
                        Assert.True(technique == null || effect.Techniques[technique] != null, name + " lacks " + technique);
                        foreach (string parameter in parameters)
                            Assert.True(effect.Parameters[parameter] != null, name + " lacks " + parameter);
                    }

                    // One award frame is needed for each ID up to the highest, gaps included. For
                    // example, a highest ID of 9 needs 10 frames.
                    int awards = ScreenManager.Current.AwardManager.Awards.Max(a => a.ID) + 1;
                    // Score icons need one frame per team colour; map icons need one more than
                    // that.
                    int teams = CurlingGame.TEAM_COLORS.Count;
                    foreach (var (name, width, height, frames) in new[]
                    {
                        ("medals", 64, 68, MedalResourceManager.MAX_MEDALS), ("locked-awards", 64, 68, awards),
                        ("unlocked-awards", 64, 68, awards), ("HUD/score-icons", 43, 43, teams),
                        ("HUD/score-icons-assisted", 43, 43, teams), ("HUD/map-icons", 22, 22, teams + 1),
                        ("HUD/map-icons-assisted", 22, 22, teams + 1),
                    })
                        Assert.True(new SpriteSheetData(content.Load<Texture2D>(name), width, height).Count >= frames, name + " lacks frames");

                    // Assert.All passes if the broom has no mesh effects at all; otherwise every
                    // effect on every mesh must be a BasicEffect.
                    Assert.All(content.Load<Model>("Models/Broom/broom-skip").Meshes.SelectMany(m => m.Effects), e => Assert.IsType<BasicEffect>(e));
                    // Every effect on every terrain mesh must expose each of these five
                    // parameters.
                    foreach (Effect effect in content.Load<Model>("Models/Terrain/level1").Meshes.SelectMany(m => m.Effects))
                        foreach (string parameter in new[] { "World", "View", "Projection", "EyePosition", "AmbientColor" })
                            Assert.True(effect.Parameters[parameter] != null, "the terrain lacks " + parameter);

                    // Loading alone does not check these model types, so each is drawn once. The
                    // camera uses a 45-degree field of view at 16:9, and the lighting has a single
                    // directional light with default settings.
                    XCamera camera = new XCamera(MathHelper.PiOver4, 16f / 9f);
                    LightingModel lighting = new LightingModel();
                    lighting.Add(new DirectionalLight());
                    content.Load<Sky>("Models/Sky/skybox").Draw(camera.View, camera.Projection);
                    foreach (string tree in new[] { "a", "b", "c", "d" })
                        content.Load<InstancedTreeModel>("Models/Tree/tree-" + tree).DrawInstances(camera, lighting);
                    content.Load<InstancedModel>("Models/Grass/grass-a").DrawInstances(camera, lighting);
                    // The stone is drawn as a single instance, with an identity matrix and
                    // Vector3.One for its per-instance value.
                    content.Load<InstancedStoneModel>("Models/Stone/stone").DrawInstances(new[] { Matrix.Identity }, new[] { Vector3.One }, camera, lighting);
                }
            });
        }
    }
}
