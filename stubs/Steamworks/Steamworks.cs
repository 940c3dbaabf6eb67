/*
 * Stand-in for the Steam client through Steamworks.NET (namespace Steamworks) and the global
 * SteamManager: a plain local identity, achievements kept in memory, StoreStats succeeding and
 * callbacks kept so the host can raise them. UserHasLicenseForApp stands in for the licence server
 * and always refuses.
 */
using System;
using System.Collections.Generic;

public static class SteamManager
{
    public static bool Initialized { get { return true; } }
}

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    [Serializable]
    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
    }

    public enum EBeginAuthSessionResult { k_EBeginAuthSessionResultOK, k_EBeginAuthSessionResultInvalidTicket }

    public enum EUserHasLicenseForAppResult
    {
        k_EUserHasLicenseResultHasLicense,
        k_EUserHasLicenseResultDoesNotHaveLicense,
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public static class SteamFriends
    {
        /// <summary>The local user's name: the machine's user name.</summary>
        public static string GetPersonaName() { return Environment.UserName; }
    }

    public static class SteamUser
    {
        static uint lastTicket;
        static readonly HashSet<uint> tickets = new HashSet<uint>();

        /// <summary>The local user's ID, derived from the user name.</summary>
        public static CSteamID GetSteamID()
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in Environment.UserName) hash = (hash ^ c) * 1099511628211UL;
            return new CSteamID(76561197960265728UL + hash % 1000000000UL);
        }

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            lastTicket++;
            tickets.Add(lastTicket);
            byte[] data = BitConverter.GetBytes(lastTicket);
            Array.Copy(data, pTicket, Math.Min(data.Length, cbMaxTicket));
            pcbTicket = (uint)data.Length;
            return new HAuthTicket(lastTicket);
        }

        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            bool known = cbAuthTicket == 4 && tickets.Contains(BitConverter.ToUInt32(pAuthTicket, 0));
            return known ? EBeginAuthSessionResult.k_EBeginAuthSessionResultOK : EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
        }

        /// <summary>Stands in for the licence server: no licence is ever found.</summary>
        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID steamID, AppId_t appID)
        {
            return EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> pending = new HashSet<string>();
        static readonly HashSet<string> stored = new HashSet<string>();
        /// <summary>Host: the next n StoreStats calls fail, as before Steam has received the user's stats.</summary>
        public static int failStores;

        public static bool SetAchievement(string pchName) { pending.Add(pchName); return true; }

        public static bool StoreStats()
        {
            if (failStores > 0) { failStores--; return false; }
            stored.UnionWith(pending);
            pending.Clear();
            return true;
        }

        /// <summary>Host: true when the achievement was set and stored.</summary>
        public static bool IsStored(string pchName) { return stored.Contains(pchName); }

        /// <summary>Host: forgets every achievement.</summary>
        public static void Reset() { pending.Clear(); stored.Clear(); failStores = 0; }
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<DispatchDelegate> handlers = new List<DispatchDelegate>();

        public static Callback<T> Create(DispatchDelegate func)
        {
            handlers.Add(func);
            return new Callback<T>();
        }

        /// <summary>Host: raises the callback, as the Steam client would.</summary>
        public static void Raise(T param) { foreach (DispatchDelegate h in handlers.ToArray()) h(param); }

        /// <summary>Host: forgets every handler.</summary>
        public static void Reset() { handlers.Clear(); }
    }
}
