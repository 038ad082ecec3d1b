/*
 * Creates and inspects lobby teams. The skill-level callback builds a one-player AI team for the
 * current match type and adds it; CreatePlayerTeam builds a team for a local controller, which
 * HandleInput then adds. Both record second-line text from CreateTeamInformation in
 * teamInformation, which Draw reads. HasLocalPlayerJoined finds a team by its skip's controller.
 */
using System;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    internal partial class LobbyScreen
    {
        /// <summary>
        /// Expects the sender to be the SkillLevelScreen opened by the X button. Traditional and
        /// Skins both use a TraditionalCurlingAgent with a TestCurlingDecision, while Targets uses
        /// a TargetCurlingAgent with no decision object. The agent rides in the player's Tag so the
        /// skip can be recognised as AI.
        /// </summary>
        void skillLevelScreen_SkillLevelSelected(object sender, EventArgs e)
        {
            SkillLevel skillLevel = (sender as SkillLevelScreen).SkillLevel;
            Player player;
            Team team = null;

            switch (this.ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    {
                        Curling09.TraditionalMatchManager matchManager = this.ScreenManager.MatchManager as Curling09.TraditionalMatchManager;

                        CurlingDecision decision = new Curling09.AI.TestCurlingDecision();
                        team = new Team(this.ScreenManager.MatchManager.NewTeamColor());
                        player = new Player(team, this.ScreenManager.MatchManager.NextAIPlayerName());
                        Curling09.AI.CurlingAgentBase agent = new Curling09.AI.TraditionalCurlingAgent(matchManager, decision);
                        agent.Team = team;
                        agent.PlayStyle = Curling09.AI.PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;
                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);
                        matchManager.AddTeam(team);
                    }
                    break;
                case MatchType.Skins:
                    {
                        SkinsMatchManager matchManager = this.ScreenManager.MatchManager as SkinsMatchManager;

                        CurlingDecision decision = new Curling09.AI.TestCurlingDecision();
                        team = new Team(this.ScreenManager.MatchManager.NewTeamColor());
                        player = new Player(team, this.ScreenManager.MatchManager.NextAIPlayerName());
                        Curling09.AI.CurlingAgentBase agent = new Curling09.AI.TraditionalCurlingAgent(matchManager, decision);
                        agent.Team = team;
                        agent.PlayStyle = Curling09.AI.PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;
                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);
                        matchManager.AddTeam(team);
                    }
                    break;
                case MatchType.Targets:
                    {
                        Curling09.TargetMatchManager matchManager = this.ScreenManager.MatchManager as TargetMatchManager;

                        team = new Team(this.ScreenManager.MatchManager.NewTeamColor());
                        player = new Player(team, this.ScreenManager.MatchManager.NextAIPlayerName());
                        Curling09.AI.CurlingAgentBase agent = new Curling09.AI.TargetCurlingAgent(matchManager);
                        agent.Team = team;
                        agent.PlayStyle = Curling09.AI.PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;
                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);
                        matchManager.AddTeam(team);
                    }
                    break;
            }

            // team stays null for any other match type, so nothing is recorded in that case.
            if (team != null)
            {
                teamInformation[team] = CreateTeamInformation(team);
            }
        }

        /// <summary>
        /// Only AI skips produce text: Intermediate and Expert map to their labels, and any other
        /// level reads as Novice. Local and network skips get an empty string, which Draw treats as
        /// no second line.
        /// </summary>
        private string CreateTeamInformation(Curling09.Data.Team team)
        {
            string info = string.Empty;
            PlayerInfo skipInfo = team.GetSkipInfo();
            switch (skipInfo.Type)
            {
                case PlayerType.AI:
                    AIPlayerInfo aiInfo = skipInfo as AIPlayerInfo;
                    switch (aiInfo.Agent.SkillLevel)
                    {
                        case SkillLevel.Intermediate:
                            info = Resources.SkillLevel_Intermediate;
                            break;
                        case SkillLevel.Expert:
                            info = Resources.SkillLevel_Expert;
                            break;
                        default:
                            info = Resources.SkillLevel_Novice;
                            break;
                    }
                    break;
            }

            return info;
        }

        private Curling09.Data.Team CreatePlayerTeam(PlayerIndex controllingPlayer)
        {
            // Starts from a default name for the pad and replaces it with the gamertag when that
            // pad has a signed-in profile.
            string playerName = Utilities.GetLocalPlayerName(controllingPlayer);
            if (Gamer.SignedInGamers.Count > 0)
            {
                SignedInGamer profile = Gamer.SignedInGamers[controllingPlayer];
                if (profile != null)
                {
                    playerName = profile.Gamertag;
                }
            }
            // The team is only built here; the caller adds it to the match manager. Its
            // information entry is recorded right away.
            Curling09.Data.Team team = new Curling09.Data.Team(this.ScreenManager.MatchManager.NewTeamColor());
            Player player = new Player(team, playerName);
            player.Tag = new LocalPlayerInfo(controllingPlayer);
            team.AddPlayer(player);
            if (team != null)
            {
                teamInformation[team] = CreateTeamInformation(team);
            }
            return team;
        }

        /// <summary>
        /// Returns true and the first team whose skip is a local player on the given pad. Otherwise
        /// playerTeam stays null and the result is false.
        /// </summary>
        private bool HasLocalPlayerJoined(PlayerIndex index, out Curling09.Data.Team playerTeam)
        {
            bool hasExistingPlayer = false;
            playerTeam = null;

            foreach (Curling09.Data.Team skip in this.ScreenManager.MatchManager.Teams)
            {
                PlayerInfo skipInfo = skip.GetSkipInfo();
                if (skipInfo.Type == PlayerType.Local && (skipInfo as LocalPlayerInfo).PlayerIndex == index)
                {
                    hasExistingPlayer = true;
                    playerTeam = skip;
                    break;
                }
            }

            return hasExistingPlayer;
        }
    }
}
