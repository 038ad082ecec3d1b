/*
 * Builds the lobby's match-settings menu and keeps it in step with the match manager.
 * LoadMatchSettings creates one option list per setting, preselects each from the manager's
 * current value and adds it as a row; which extra rows appear depends on the match type.
 * UpdateMatchSettings copies the selections back, records them as the primary player's last
 * settings for Traditional and Skins, and applies them. MatchManager_NetworkSettingsChanged does
 * the reverse when settings change over the network. Both sync methods assume the same per-type
 * lists that LoadMatchSettings created.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    internal partial class LobbyScreen
    {
        private void LoadMatchSettings(ContentManager content)
        {
            int leftPadding = Game.GraphicsDevice.Viewport.TitleSafeArea.X;

            matchSettings = new SettingsMenu();
            // The menu is bound to the screen's controlling player and shares the screen's sprite
            // batch, so it must be built after the batch exists.
            matchSettings.Controller = ControllingPlayer;
            matchSettings.InputManager = ScreenManager.InputManager;
            matchSettings.Content = content;
            matchSettings.SpriteBatch = spriteBatch;
            matchSettings.ContainerSpacing = PADDING;
            matchSettings.HideSelectionWhenDisabled = true;
            // Same grey as unselected team tiles, with the same blue for the selected row.
            matchSettings.BackColor = new Color(0.3f, 0.3f, 0.3f);
            matchSettings.SelectedItemBackColor = dadooGames.UI.DrawingHelper.Blue;
            matchSettings.Style.Visibility = 1.0f;
            matchSettings.Style.Padding = new Vector4(0, 20, 20, 20);
            matchSettings.ItemStyle.Visibility = 1.0f;
            matchSettings.ItemStyle.Font = ScreenManager.DefaultFont;
            matchSettings.ItemStyle.ForeColor = Color.White;
            // The leading padding includes the safe-area X plus 20 on each side. Because the menu
            // is positioned at X = -20, labels still start inside the title-safe region; for
            // example, a safe-area X of 64 gives 104.
            matchSettings.ItemStyle.Padding = new Vector4(20 + leftPadding + 20, 5, 15, 5);
            matchSettings.SelectedItemStyle.Visibility = 1.0f;
            matchSettings.SelectedItemStyle.Font = ScreenManager.DefaultFont;
            matchSettings.SelectedItemStyle.ForeColor = Color.White;
            matchSettings.SelectedItemStyle.Padding = new Vector4(20 + leftPadding + 20, 5, 15, 5);

            endCount = new TextSingleSelectList<int>();
            // Without wrap, stepping past the first or last value stops there instead of cycling.
            endCount.AllowInputWrap = false;
            endCount.InputManager = this.ScreenManager.InputManager;
            endCount.Content = content;
            endCount.SpriteBatch = this.spriteBatch;
            endCount.Style.Visibility = 1.0f;
            endCount.Style.Font = this.ScreenManager.DefaultFont;
            endCount.Style.ForeColor = Color.White;
            endCount.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
            endCount.EnabledForeColor = Color.White;
            endCount.Style.Padding = new Vector4(10, 0, 10, 0);
            // Offers every end count from 1 up to MAX_ENDS.
            for (int i = 1; i <= CurlingGame.MAX_ENDS; i++)
            {
                endCount.AddItem(i, Conversions.ToString(i));
            }
            // The current value is set before SelectionChanged is attached, so preselecting does
            // not play the option sound.
            endCount.SelectedValue = this.ScreenManager.MatchManager.NumberOfEnds;
            endCount.LoadContent();
            endCount.PerformLayout();
            endCount.SelectionChanged += new EventHandler(OptionChanged);

            dadooGames.UI.ContainerMenuItem menuItem = new dadooGames.UI.ContainerMenuItem();
            // The row label wording depends on the match type. Any type outside the three cases
            // leaves the label unset.
            switch (this.ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    menuItem.Value = Resources.Menu_Lobby_Ends_Traditional;
                    break;
                case MatchType.Skins:
                    menuItem.Value = Resources.Menu_Lobby_Ends_Skins;
                    break;
                case MatchType.Targets:
                    menuItem.Value = Resources.Menu_Lobby_Ends_Targets;
                    break;
            }
            menuItem.Container = endCount;
            matchSettings.AddItem(menuItem);

            stoneCount = new TextSingleSelectList<int>();
            stoneCount.AllowInputWrap = false;
            stoneCount.InputManager = this.ScreenManager.InputManager;
            stoneCount.Content = content;
            stoneCount.SpriteBatch = this.spriteBatch;
            stoneCount.Style.Visibility = 1.0f;
            stoneCount.Style.Font = this.ScreenManager.DefaultFont;
            stoneCount.Style.ForeColor = Color.White;
            stoneCount.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
            stoneCount.EnabledForeColor = Color.White;
            stoneCount.Style.Padding = new Vector4(10, 0, 10, 0);
            for (int i = 1; i <= CurlingGame.MAX_STONES; i++)
            {
                stoneCount.AddItem(i, Conversions.ToString(i));
            }
            // Preselects the manager's shots-per-team value. The offered range is 1 to MAX_STONES.
            stoneCount.SelectedValue = this.ScreenManager.MatchManager.NumberOfShotsPerTeam;
            stoneCount.LoadContent();
            stoneCount.PerformLayout();
            stoneCount.SelectionChanged += new EventHandler(OptionChanged);

            menuItem = new dadooGames.UI.ContainerMenuItem();
            switch (this.ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    menuItem.Value = Resources.Menu_Lobby_StonesPerTeam_Traditional;
                    break;
                case MatchType.Skins:
                    menuItem.Value = Resources.Menu_Lobby_StonesPerTeam_Skins;
                    break;
                case MatchType.Targets:
                    menuItem.Value = Resources.Menu_Lobby_StonesPerTeam_Targets;
                    break;
            }
            menuItem.Container = stoneCount;
            matchSettings.AddItem(menuItem);

            // The type-specific rows cast the manager with as, so they rely on MatchType agreeing
            // with the manager's actual class.
            if (this.ScreenManager.MatchManager.MatchType == MatchType.Targets)
            {
                TargetMatchManager matchManager = this.ScreenManager.MatchManager as TargetMatchManager;

                targetScoring = new TextSingleSelectList<TargetMatchScoring>();
                targetScoring.AllowInputWrap = false;
                targetScoring.InputManager = this.ScreenManager.InputManager;
                targetScoring.Content = content;
                targetScoring.SpriteBatch = this.spriteBatch;
                targetScoring.Style.Visibility = 1.0f;
                targetScoring.Style.Font = this.ScreenManager.DefaultFont;
                targetScoring.Style.ForeColor = Color.White;
                targetScoring.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
                targetScoring.EnabledForeColor = Color.White;
                targetScoring.Style.Padding = new Vector4(10, 0, 10, 0);
                targetScoring.AddItem(TargetMatchScoring.Closest, Resources.Lobby_TargetScoring_Closest);
                targetScoring.AddItem(TargetMatchScoring.AverageDistance, Resources.Lobby_TargetScoring_AverageDistance);
                targetScoring.SelectedValue = matchManager.Scoring;
                targetScoring.LoadContent();
                targetScoring.PerformLayout();
                targetScoring.SelectionChanged += new EventHandler(OptionChanged);

                menuItem = new dadooGames.UI.ContainerMenuItem();
                menuItem.Value = Resources.Lobby_TargetScoring;
                menuItem.Container = targetScoring;
                matchSettings.AddItem(menuItem);
            }
            else if (this.ScreenManager.MatchManager.MatchType == MatchType.Traditional)
            {
                TraditionalMatchManager matchManager = this.ScreenManager.MatchManager as TraditionalMatchManager;

                freeGuardCount = new TextSingleSelectList<int>();
                freeGuardCount.AllowInputWrap = false;
                freeGuardCount.InputManager = this.ScreenManager.InputManager;
                freeGuardCount.Content = content;
                freeGuardCount.SpriteBatch = this.spriteBatch;
                freeGuardCount.Style.Visibility = 1.0f;
                freeGuardCount.Style.Font = this.ScreenManager.DefaultFont;
                freeGuardCount.Style.ForeColor = Color.White;
                freeGuardCount.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
                freeGuardCount.EnabledForeColor = Color.White;
                freeGuardCount.Style.Padding = new Vector4(10, 0, 10, 0);
                // Only 0, 3 and 4 are offered for the free-guard rule, so a manager value outside
                // these has no matching item.
                freeGuardCount.AddItem(0, Resources.Lobby_FreeGuardRule_0);
                freeGuardCount.AddItem(3, Resources.Lobby_FreeGuardRule_3);
                freeGuardCount.AddItem(4, Resources.Lobby_FreeGuardRule_4);
                freeGuardCount.SelectedValue = matchManager.FreeGuardRuleCount;
                freeGuardCount.LoadContent();
                freeGuardCount.PerformLayout();
                freeGuardCount.SelectionChanged += new EventHandler(OptionChanged);

                menuItem = new dadooGames.UI.ContainerMenuItem();
                menuItem.Value = Resources.Lobby_FreeGuardRule;
                menuItem.Container = freeGuardCount;
                matchSettings.AddItem(menuItem);

                allowExtraEnds = new TextSingleSelectList<int>();
                allowExtraEnds.AllowInputWrap = false;
                allowExtraEnds.InputManager = this.ScreenManager.InputManager;
                allowExtraEnds.Content = content;
                allowExtraEnds.SpriteBatch = this.spriteBatch;
                allowExtraEnds.Style.Visibility = 1.0f;
                allowExtraEnds.Style.Font = this.ScreenManager.DefaultFont;
                allowExtraEnds.Style.ForeColor = Color.White;
                allowExtraEnds.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
                allowExtraEnds.EnabledForeColor = Color.White;
                allowExtraEnds.Style.Padding = new Vector4(10, 0, 10, 0);
                // The list holds ints, so the boolean is encoded as 1 for yes and 0 for no.
                // UpdateMatchSettings decodes it with == 1.
                allowExtraEnds.AddItem(1, Resources.Lobby_ExtraEnds_Yes);
                allowExtraEnds.AddItem(0, Resources.Lobby_ExtraEnds_No);
                allowExtraEnds.SelectedValue = matchManager.AllowExtraEnds ? 1 : 0;
                allowExtraEnds.LoadContent();
                allowExtraEnds.PerformLayout();
                allowExtraEnds.SelectionChanged += new EventHandler(OptionChanged);

                menuItem = new dadooGames.UI.ContainerMenuItem();
                menuItem.Value = Resources.Lobby_AllowExtraEnds;
                menuItem.Container = allowExtraEnds;
                matchSettings.AddItem(menuItem);
            }
            else if (this.ScreenManager.MatchManager.MatchType == MatchType.Skins)
            {
                SkinsMatchManager matchManager = this.ScreenManager.MatchManager as SkinsMatchManager;

                // Skins gets the same free-guard row as Traditional but no extra-ends row.
                freeGuardCount = new TextSingleSelectList<int>();
                freeGuardCount.AllowInputWrap = false;
                freeGuardCount.InputManager = this.ScreenManager.InputManager;
                freeGuardCount.Content = content;
                freeGuardCount.SpriteBatch = this.spriteBatch;
                freeGuardCount.Style.Visibility = 1.0f;
                freeGuardCount.Style.Font = this.ScreenManager.DefaultFont;
                freeGuardCount.Style.ForeColor = Color.White;
                freeGuardCount.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
                freeGuardCount.EnabledForeColor = Color.White;
                freeGuardCount.Style.Padding = new Vector4(10, 0, 10, 0);
                freeGuardCount.AddItem(0, Resources.Lobby_FreeGuardRule_0);
                freeGuardCount.AddItem(3, Resources.Lobby_FreeGuardRule_3);
                freeGuardCount.AddItem(4, Resources.Lobby_FreeGuardRule_4);
                freeGuardCount.SelectedValue = matchManager.FreeGuardRuleCount;
                freeGuardCount.LoadContent();
                freeGuardCount.PerformLayout();
                freeGuardCount.SelectionChanged += new EventHandler(OptionChanged);

                menuItem = new dadooGames.UI.ContainerMenuItem();
                menuItem.Value = Resources.Lobby_FreeGuardRule;
                menuItem.Container = freeGuardCount;
                matchSettings.AddItem(menuItem);
            }

            shotTimeout = new TextSingleSelectList<int>();
            shotTimeout.AllowInputWrap = false;
            shotTimeout.InputManager = this.ScreenManager.InputManager;
            shotTimeout.Content = content;
            shotTimeout.SpriteBatch = this.spriteBatch;
            shotTimeout.Style.Visibility = 1.0f;
            shotTimeout.Style.Font = this.ScreenManager.DefaultFont;
            shotTimeout.Style.ForeColor = Color.White;
            shotTimeout.EnabledBackColor = dadooGames.UI.DrawingHelper.Blue;
            shotTimeout.EnabledForeColor = Color.White;
            shotTimeout.Style.Padding = new Vector4(10, 0, 10, 0);
            // Five fixed choices, 0, 15, 30, 45 and 60, each with its own resource label.
            shotTimeout.AddItem(0, Resources.Lobby_ShotTimer_0);
            shotTimeout.AddItem(15, Resources.Lobby_ShotTimer_15);
            shotTimeout.AddItem(30, Resources.Lobby_ShotTimer_30);
            shotTimeout.AddItem(45, Resources.Lobby_ShotTimer_45);
            shotTimeout.AddItem(60, Resources.Lobby_ShotTimer_60);
            shotTimeout.SelectedValue = this.ScreenManager.MatchManager.ShotTimeout;
            shotTimeout.LoadContent();
            shotTimeout.PerformLayout();
            shotTimeout.SelectionChanged += new EventHandler(OptionChanged);

            menuItem = new dadooGames.UI.ContainerMenuItem();
            menuItem.Value = Resources.Lobby_ShotTimer;
            menuItem.Container = shotTimeout;
            matchSettings.AddItem(menuItem);

            // The menu starts disabled; pressing Y in HandleInput enables it.
            matchSettings.SetEnabled(false);
            matchSettings.LoadContent();
            matchSettings.SelectionChanged += new dadooGames.UI.MenuItemEventHandler<string>(matchSettings_SelectionChanged);
        }

        /// <summary>
        /// Plays the option sound whenever any option list changes value.
        /// </summary>
        private void OptionChanged(object sender, EventArgs e)
        {
            if (changeSettingSoundEffect != null)
            {
                changeSettingSoundEffect.Play();
            }
        }

        /// <summary>
        /// Plays the navigate sound when the highlight moves between settings rows.
        /// </summary>
        private void matchSettings_SelectionChanged(dadooGames.UI.MenuBase<string> src, dadooGames.UI.MenuItem<string> item)
        {
            if (navigateSoundEffect != null)
            {
                navigateSoundEffect.Play();
            }
        }

        /// <summary>
        /// Pulls values from the manager into the lists for network games and posts a notice.
        /// Without the hasInitialized check, an early event would touch lists that are still null.
        /// </summary>
        private void MatchManager_NetworkSettingsChanged(object sender, System.EventArgs e)
        {
            if (hasInitialized)
            {
                MatchManagerBase settings = this.ScreenManager.MatchManager;
                endCount.SelectedValue = settings.NumberOfEnds;
                stoneCount.SelectedValue = settings.NumberOfShotsPerTeam;
                shotTimeout.SelectedValue = settings.ShotTimeout;
                // Follows the same per-type branches as LoadMatchSettings, so it touches only the
                // lists that exist for the current type.
                if (settings.MatchType == MatchType.Targets)
                {
                    TargetMatchManager tmm = settings as TargetMatchManager;
                    targetScoring.SelectedValue = tmm.Scoring;
                }
                else if (settings.MatchType == MatchType.Traditional)
                {
                    TraditionalMatchManager tmm = settings as TraditionalMatchManager;
                    freeGuardCount.SelectedValue = tmm.FreeGuardRuleCount;
                    allowExtraEnds.SelectedValue = tmm.AllowExtraEnds ? 1 : 0;
                }
                else if (settings.MatchType == MatchType.Skins)
                {
                    SkinsMatchManager smm = settings as SkinsMatchManager;
                    freeGuardCount.SelectedValue = smm.FreeGuardRuleCount;
                }

                AddMessage(Resources.Lobby_SettingsChanged);
            }
        }

        /// <summary>
        /// Called when B closes the editor. The common values are written first, then the
        /// type-specific ones. Only Traditional and Skins copy the result into the primary player's
        /// LastMatchSettings; Targets does not. ApplySettings runs last so it sees every assigned
        /// value.
        /// </summary>
        private void UpdateMatchSettings()
        {
            MatchManagerBase settings = this.ScreenManager.MatchManager;
            settings.NumberOfEnds = endCount.SelectedValue;
            settings.NumberOfShotsPerTeam = stoneCount.SelectedValue;
            settings.ShotTimeout = shotTimeout.SelectedValue;
            if (settings.MatchType == MatchType.Targets)
            {
                TargetMatchManager tmm = settings as TargetMatchManager;
                tmm.Scoring = targetScoring.SelectedValue;
            }
            else if (settings.MatchType == MatchType.Traditional)
            {
                TraditionalMatchManager tmm = settings as TraditionalMatchManager;
                tmm.FreeGuardRuleCount = freeGuardCount.SelectedValue;
                // Decodes the yes/no list back to a boolean.
                tmm.AllowExtraEnds = allowExtraEnds.SelectedValue == 1;
                MatchSettings lastMatchSettings = this.ScreenManager.PrimaryPlayer.LastMatchSettings;
                lastMatchSettings.NumberOfEnds = settings.NumberOfEnds;
                lastMatchSettings.NumberOfShotsPerTeam = settings.NumberOfShotsPerTeam;
                lastMatchSettings.ShotTimeout = settings.ShotTimeout;
                lastMatchSettings.FreeGuardRuleCount = tmm.FreeGuardRuleCount;
                lastMatchSettings.AllowExtraEnds = tmm.AllowExtraEnds;
            }
            else if (settings.MatchType == MatchType.Skins)
            {
                SkinsMatchManager smm = settings as SkinsMatchManager;
                smm.FreeGuardRuleCount = freeGuardCount.SelectedValue;
                MatchSettings lastMatchSettings = this.ScreenManager.PrimaryPlayer.LastMatchSettings;
                lastMatchSettings.NumberOfEnds = settings.NumberOfEnds;
                lastMatchSettings.NumberOfShotsPerTeam = settings.NumberOfShotsPerTeam;
                lastMatchSettings.ShotTimeout = settings.ShotTimeout;
                lastMatchSettings.FreeGuardRuleCount = smm.FreeGuardRuleCount;
            }

            settings.ApplySettings();
        }
    }
}
