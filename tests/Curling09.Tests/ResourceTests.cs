using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Curling09;
using Xunit;

namespace Curling09.Tests
{
    public class ResourceTests
    {
        // The keys that are used as string.Format formats, with the number of arguments their call
        // sites pass.
        static readonly Dictionary<string, int> FormatArguments = new Dictionary<string, int>
        {
            // EndCompleteScreen and ResultsScreen: the scoring skip's name and the points.
            { "EndComplete_SingleScoreFormat_Traditional", 2 },
            { "EndComplete_SingleStealFormat_Traditional", 2 },
            { "EndComplete_MultiScoreFormat_Traditional", 2 },
            { "EndComplete_MultiStealFormat_Traditional", 2 },
            { "EndComplete_SingleScoreFormat_Targets", 2 },
            { "EndComplete_MultiScoreFormat_Targets", 2 },
            { "EndComplete_SingleScoreFormat_Skins", 2 },
            { "EndComplete_MultiScoreFormat_Skins", 2 },
            { "Results_SingleScoreFormat_Traditional", 2 },
            { "Results_SingleStealFormat_Traditional", 2 },
            { "Results_MultiScoreFormat_Traditional", 2 },
            { "Results_MultiStealFormat_Traditional", 2 },
            { "Results_SingleScoreFormat_Targets", 2 },
            { "Results_MultiScoreFormat_Targets", 2 },
            { "Results_SingleScoreFormat_Skins", 2 },
            { "Results_MultiScoreFormat_Skins", 2 },
            // EndCompleteScreen: the whole seconds left before the next end.
            { "EndComplete_TimerFormat", 1 },
            // LobbyScreen_Messages: the gamertag that joined or left.
            { "Lobby_NetworkPlayerJoinedFormat", 1 },
            { "Lobby_NetworkPlayerLeftFormat", 1 },
            // The match screens' shot log: the shots remaining in the end.
            { "ShotMulti_Traditional", 1 },
            { "ShotMulti_Targets", 1 },
            { "ShotMulti_Skins", 1 },
            // SongDiplayComponent: the artist of the song playing.
            { "SongDisplay_ArtistFormat", 1 },
        };

        // Every string property of an internal designer class, read as the game reads it.
        static Dictionary<string, string> ReadDesignerStrings(string className)
        {
            Type designer = typeof(MatchEventType).Assembly.GetType(className, true);
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (PropertyInfo property in designer.GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (property.PropertyType == typeof(string))
                {
                    values[property.Name] = (string)property.GetValue(null);
                }
            }
            return values;
        }

        [Fact]
        public void EveryDesignerKeyHasText()
        {
            Dictionary<string, int> keyCounts = new Dictionary<string, int>
            {
                { "Curling09.Resources", 232 },
                { "Curling09.AwardResources", 16 },
            };
            foreach (KeyValuePair<string, int> designer in keyCounts)
            {
                Dictionary<string, string> values = ReadDesignerStrings(designer.Key);
                Assert.Equal(designer.Value, values.Count);
                foreach (KeyValuePair<string, string> pair in values)
                {
                    Assert.False(string.IsNullOrEmpty(pair.Value), designer.Key + "." + pair.Key + " is missing or empty");
                }
            }
        }

        [Fact]
        public void EveryMedalHasNameAndDescription()
        {
            // MedalResourceManager reads Name0-19 and Description0-19 from MedalResources.ResourceManager
            // and looks them up by (int)MatchEventType.
            Type manager = typeof(MatchEventType).Assembly.GetType("Curling09.MedalResourceManager", true);
            MethodInfo getName = manager.GetMethod("GetName");
            MethodInfo getDescription = manager.GetMethod("GetDescription");
            foreach (MatchEventType medal in Enum.GetValues(typeof(MatchEventType)))
            {
                Assert.False(string.IsNullOrEmpty((string)getName.Invoke(null, new object[] { medal })), medal + " has no name");
                Assert.False(string.IsNullOrEmpty((string)getDescription.Invoke(null, new object[] { medal })), medal + " has no description");
            }
        }

        [Fact]
        public void FormatStringsTakeTheirCallersArguments()
        {
            Dictionary<string, string> values = ReadDesignerStrings("Curling09.Resources");
            foreach (KeyValuePair<string, int> pair in FormatArguments)
            {
                object[] arguments = new object[pair.Value];
                for (int i = 0; i < arguments.Length; i++)
                {
                    arguments[i] = "<" + i + ">";
                }
                // A placeholder past the callers' count throws FormatException, as it would in the game.
                string text = string.Format(CultureInfo.InvariantCulture, values[pair.Key], arguments);
                Assert.True(text.Contains("<0>"), pair.Key + " does not show its first argument");
            }
        }
    }
}
