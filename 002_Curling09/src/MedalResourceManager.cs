/*
 * Loads medal names and descriptions once, in the static constructor, from resource keys Name0 to
 * Name19 and Description0 to Description19. It looks them up by casting a MatchEventType to int.
 */
using System.Collections.Generic;
using System.Text;
using System.Resources;

namespace Curling09
{
    static class MedalResourceManager
    {
        public const int MAX_MEDALS = 20;
        private static Dictionary<int, string> names;
        private static Dictionary<int, string> descriptions;

        static MedalResourceManager()
        {
            names = new Dictionary<int, string>();
            descriptions = new Dictionary<int, string>();
            for (int i = 0; i < MAX_MEDALS; i++)
            {
                // If a key is missing, the dictionary stores null for that index.
                names[i] = MedalResources.ResourceManager.GetString("Name" + i);
                descriptions[i] = MedalResources.ResourceManager.GetString("Description" + i);
            }
        }

        public static string GetName(MatchEventType medal)
        {
            // An event whose int value falls outside 0 to 19 throws KeyNotFoundException.
            return names[(int)medal];
        }

        public static string GetDescription(MatchEventType medal)
        {
            return descriptions[(int)medal];
        }
    }
}
