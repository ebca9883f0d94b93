// Stand-in for Steamworks, a sign-in service: one local user with a fixed id and persona name.
namespace Steamworks
{
    public struct CSteamID
    {
        public CSteamID(ulong id) => m_SteamID = id;

        public ulong m_SteamID;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID(76561190000000001);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "Prisoner";
    }
}
