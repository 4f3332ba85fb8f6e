/*
 * Turns raw ids, timestamps and text from game, lobby and calendar data into display strings. It
 * builds link strings, converts Unix seconds into elapsed minutes or a short date, and maps
 * numeric map, game type and civ ids to German names or short codes through fixed switch tables.
 * It looks up names, ratings and leagues in a participant list that each caller passes in, and
 * cuts league, player and cast fields out of calendar summary and description text by searching
 * for fixed markers. The class has no fields, so every method depends only on its arguments and
 * the methods can be called in any order.
 */
using AoE2Net.Client.Classes;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Landelin.Dashboard.Services
{
    public class StringHelperService : IStringHelperService
    {
        public string GetJoinUrl(int id)
        {
            return $"aoe2de://0/{id}";
        }

        public string GetSpectatorUrl(int id)
        {
            return $"aoe2de://1/{id}";
        }

        /// <summary>
        /// The id is inserted as is without URL encoding, so characters such as spaces or slashes
        /// go straight into the path.
        /// </summary>
        public string GetDraftUrl(string id)
        {
            return $"https://aoe2cm.net/spectate/{id}";
        }

        /// <summary>
        /// Subtracts the start instant from the current time and rounds the total minutes with
        /// Math.Round, whose default midpoint rule rounds to the even number: 90 seconds ago gives
        /// 1.5 and shows "2 Minuten", and 150 seconds ago gives 2.5 and also shows "2 Minuten". A
        /// timestamp in the future yields a negative count.
        /// </summary>
        public string GetStartedTime(int timeStamp)
        {
            var dt = DateTimeOffset.FromUnixTimeSeconds(timeStamp);
            // Now carries the local offset, but DateTimeOffset subtraction compares instants, so
            // the offset does not change the elapsed time.
            var ts = DateTimeOffset.Now.Subtract(dt);
            return $"{Math.Round(ts.TotalMinutes, 0)} Minuten";
        }

        /// <summary>
        /// FromUnixTimeSeconds returns a value with offset zero, so the text shows UTC clock time
        /// rather than local time, and it has no year: timestamp 0 gives "01.01 - 00:00".
        /// </summary>
        public string GetStartedDate(int timeStamp)
        {
            var dt = DateTimeOffset.FromUnixTimeSeconds(timeStamp);
            return dt.ToString("dd.MM - HH:mm");
        }

        /// <summary>
        /// A null playerId is interpolated as nothing, which leaves "profileId=" with an empty
        /// value; neither argument is URL encoded.
        /// </summary>
        public string GetDownloadUrl(int? playerId, string matchId)
        {
            return $"https://aoe.ms/replay/?gameId={matchId}&profileId={playerId}";
        }

        /// <summary>
        /// Looks up the display name for a profile id in the given participants. A null id returns
        /// "Unbekannt" before any lookup, while an id with no matching participant returns
        /// "Unknown", so the two cases give different text.
        /// </summary>
        public string GetPlayerName(int? id, List<Participant> participants)
        {
            if (!id.HasValue)
            {
                return "Unbekannt";
            }

            // If several participants share the id, the first one in list order wins.
            var player = participants.FirstOrDefault(p => p.Id == id);
            if (player != null)
            {
                return player.Name;
            }
            return "Unknown";
        }

        /// <summary>
        /// Maps a numeric map type to a German map label through a fixed switch. Ids without a
        /// case, such as those below 9, 30, 34 to 48, 61, 64, 127 to 131, 137, 138 and anything
        /// above 174, return "Unbekannt", and 65 and 66 return the same label. rmsName is read only
        /// for id 59.
        /// </summary>
        public string GetMapName(int mapType, string rmsName)
        {
            switch (mapType)
            {
                case 9:
                    return "Arabien";
                case 10:
                    return "Archipel";
                case 11:
                    return "Ostsee";
                case 12:
                    return "Dunkler Wald";
                case 13:
                    return "Küste";
                case 14:
                    return "Kontinent";
                case 15:
                    return "Kratersee";
                case 16:
                    return "Festung";
                case 17:
                    return "Goldrausch";
                case 18:
                    return "Hochland";
                case 19:
                    return "Inseln";
                case 20:
                    return "Mittelmeer";
                case 21:
                    return "Völkerwanderung";
                case 22:
                    return "Flüsse";
                case 23:
                    return "Team-Inseln";
                case 24:
                    return "Offen zufällig";
                case 25:
                    return "Skandinavien";
                case 26:
                    return "Mongolei";
                case 27:
                    return "Yucatan";
                case 28:
                    return "Salzsumpf";
                case 29:
                    return "Arena";
                case 31:
                    return "Oase";
                case 32:
                    return "Geistersee";
                case 33:
                    return "Nomade";
                case 49:
                    return "Iberien";
                case 50:
                    return "Britannien";
                case 51:
                    return "Naher Osten";
                case 52:
                    return "Texas";
                case 53:
                    return "Italien";
                case 54:
                    return "Mittelamerika";
                case 55:
                    return "Frankreich";
                case 56:
                    return "Nordische Länder";
                case 57:
                    return "Japanisches Meer";
                case 58:
                    return "Byzanz";
                case 59:
                    // For this id the label is rmsName minus its last four characters, so
                    // "Foo.rms" gives "Foo"; a null rmsName throws NullReferenceException and one
                    // shorter than four characters throws ArgumentOutOfRangeException, and nothing
                    // here catches either.
                    return rmsName.Substring(0, rmsName.Length - 4);
                case 60:
                    return "Zufallslandkarte";
                case 62:
                    return "Zufällige Realwelt-Karte";
                case 63:
                    return "Verdeckt zufällig";
                case 65:
                    return "Zufällige Spezialkarte";
                case 66:
                    return "Zufällige Spezialkarte";
                case 67:
                    return "Akropolis";
                case 68:
                    return "Budapest";
                case 69:
                    return "Cenoten";
                case 70:
                    return "Stadt der Seen";
                case 71:
                    return "Goldgrube";
                case 72:
                    return "Versteck";
                case 73:
                    return "Hügelfestung";
                case 74:
                    return "Lombardei";
                case 75:
                    return "Steppe";
                case 76:
                    return "Tal";
                case 77:
                    return "Mega-Zufällig";
                case 78:
                    return "Hamburger";
                case 79:
                    return "RE Zufällig";
                case 80:
                    return "RE Monsun";
                case 81:
                    return "RE Pyramide";
                case 82:
                    return "RE Spirale";
                case 83:
                    return "Kilimandscharo";
                case 84:
                    return "Gebirgspass";
                case 85:
                    return "Nildelta";
                case 86:
                    return "Serengeti";
                case 87:
                    return "Sokotra";
                case 88:
                    return "Amazonas";
                case 89:
                    return "China";
                case 90:
                    return "Horn von Afrika";
                case 91:
                    return "Indien";
                case 92:
                    return "Madagaskar";
                case 93:
                    return "Westafrika";
                case 94:
                    return "Böhmen";
                case 95:
                    return "Erde";
                case 96:
                    return "Schluchten";
                case 97:
                    return "Gegner-Archipel";
                case 98:
                    return "Gegner-Inseln";
                case 99:
                    return "Weit weg";
                case 100:
                    return "Frontlinie";
                case 101:
                    return "Innerer Kreis";
                case 102:
                    return "Mutterland";
                case 103:
                    return "Offene Ebenen";
                case 104:
                    return "Ring aus Wasser";
                case 105:
                    return "Schlangengrube";
                case 106:
                    return "Das Auge";
                case 107:
                    return "Australien";
                case 108:
                    return "Indochina";
                case 109:
                    return "Indonesien";
                case 110:
                    return "Straße von Malakka";
                case 111:
                    return "Philippinen";
                case 112:
                    return "Sumpfinseln";
                case 113:
                    return "Mangrovendschungel";
                case 114:
                    return "Pazifische Inseln";
                case 115:
                    return "Sandbank";
                case 116:
                    return "Wassernomade";
                case 117:
                    return "Dschungelinseln";
                case 118:
                    return "Heilige Linie";
                case 119:
                    return "Grenzsteine";
                case 120:
                    return "Yin und Yang";
                case 121:
                    return "Dschungelwege";
                case 122:
                    return "Alpenseen";
                case 123:
                    return "Moorland";
                case 124:
                    return "Gebirgszug";
                case 125:
                    return "Klamm";
                case 126:
                    return "Wolfshügel";
                case 132:
                    return "Antarktis";
                case 133:
                    return "Aralsee";
                case 134:
                    return "Schwarzes Meer";
                case 135:
                    return "Kaukasus";
                case 136:
                    return "Sibirien";
                case 139:
                    return "Goldener Sumpf";
                case 140:
                    return "Vier Seen";
                case 141:
                    return "Landnomade";
                case 142:
                    return "BR Eisige Schlacht";
                case 143:
                    return "BR El Dorado";
                case 144:
                    return "BR Der Fall Aksums";
                case 145:
                    return "BR Der Niedergang Roms";
                case 146:
                    return "BR Das Reich der Majapahit";
                case 147:
                    return "Amazonas-Tunnel";
                case 148:
                    return "Küstenwald";
                case 149:
                    return "Afrikalichtung";
                case 150:
                    return "Atacama-Wüste";
                case 151:
                    return "Den Berg einnehmen";
                case 152:
                    return "Krater";
                case 153:
                    return "Kreuzung";
                case 154:
                    return "Michi";
                case 155:
                    return "Team-Burggräben";
                case 156:
                    return "Vulkanische Insel";
                case 157:
                    return "Hang";
                case 158:
                    return "Ausbruch";
                case 159:
                    return "Eisiger See";
                case 160:
                    return "Grönland";
                case 161:
                    return "Tiefland";
                case 162:
                    return "Marktplatz";
                case 163:
                    return "Wiese";
                case 164:
                    return "Berggrat";
                case 165:
                    return "Nordinseln";
                case 166:
                    return "Wikingerburg";
                case 167:
                    return "Runensteine";
                case 168:
                    return "Aus der Asche";
                case 169:
                    return "Umschlossen";
                case 170:
                    return "Habub";
                case 171:
                    return "Kawasan";
                case 172:
                    return "Landwahn";
                case 173:
                    return "Heilige Quellen";
                case 174:
                    return "Morast";
                default:
                    return "Unbekannt";
            }
        }

        /// <summary>
        /// Maps a game type id to a short code. Ids 7 and 8 both give "WW", and ids with no case,
        /// such as 4, 5 and 14, give an empty string rather than "Unbekannt", so callers show
        /// nothing for them.
        /// </summary>
        public string GetGameType(int gameTypeId)
        {
            switch (gameTypeId){
                case 0:
                    return "RM";
                case 1:
                    return "REG";
                case 2:
                    return "DM";
                case 3:
                    return "SZ";
                case 6:
                    return "KOTH";
                case 7:
                    return "WW";
                case 8:
                    return "WW";
                case 9:
                    return "TURBO";
                case 10:
                    return "RE";
                case 11:
                    return "SD";
                case 12:
                    return "BR";
                case 13:
                    return "EW";
                case 15:
                    return "COOP";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the rating of the participant with this profile id, wrapped in parentheses when
        /// brackets is true: rating 1234 gives "(1234)" or "1234". An unknown id, or a participant
        /// whose AoE data is null, gives an empty string.
        /// </summary>
        public string GetPlayerElo(int id, bool brackets, List<Participant> participants)
        {
            // Only the first participant with this id is used.
            var player = participants.FirstOrDefault(p => p.Id == id);
            if (player != null)
            {
                if (player.AoE != null)
                {
                    // A null Rating skips the bracket form even when brackets is true, so the
                    // output is never "()".
                    if (brackets && player.AoE.Rating is not null)
                    {
                        return $"({player.AoE.Rating})";
                    }
                    else
                    {
                        // Nullable<int>.ToString returns an empty string when Rating is null, so a
                        // missing rating shows as nothing.
                        return player.AoE.Rating.ToString() ?? "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the first matching participant's League as stored, or an empty string when no
        /// participant has this id.
        /// </summary>
        public string GetPlayerLeague(int id, List<Participant> participants)
        {
            var player = participants.FirstOrDefault(p => p.Id == id);
            if (player != null)
            {
                return player.League;
            }
            return "";
        }

        /// <summary>
        /// Derives one league label for a group of lobby players from the leagues of the players
        /// found in participants. With no known players it returns "", with one it returns that
        /// player's league, and with more it folds their leagues as described below. The overloads
        /// for OngoingMatchPlayer and AoE2LobbySlot repeat the same steps and differ only in the
        /// player type.
        /// </summary>
        public string GetLeague(List<LobbyPlayer> players, List<Participant> participants)
        {
            List<Participant> knownPlayers = new List<Participant>();
            // Known players are kept in lobby order, and a profile id that appears twice in the
            // lobby adds its participant twice; Any followed by First scans participants twice for
            // each player.
            foreach (var player in players)
            {
                if (participants.Any(p => p.Id == player.ProfileId))
                {
                    knownPlayers.Add(participants.First(p => p.Id == player.ProfileId));
                }
            }

            if (knownPlayers.Count == 0)
            {
                return "";
            }
            else if (knownPlayers.Count == 1)
            {
                return knownPlayers.First().League;
            }

            // Starts from the first known player's league. For each later player whose league
            // differs, if the current label starts with the first letter of that league, the label
            // shrinks to that single letter; otherwise it stays. So "A1", "A2" gives "A", while
            // "A1", "B2" keeps "A1". The result depends on order: "A1", "B1", "A2" gives "A", but
            // "B1", "A1", "A2" keeps "B1" because "B1" never starts with "A".
            string league = "";
            foreach (var player in knownPlayers)
            {
                if (league != "")
                {
                    if (league != player.League)
                    {
                        // Substring(0, 1) throws ArgumentOutOfRangeException when a later player's
                        // league is empty, and nothing here catches it.
                        if (league.StartsWith(player.League.Substring(0, 1)))
                        {
                            league = player.League.Substring(0, 1);
                        }
                    }
                }
                else
                {
                    // An empty label counts as unset, so if the first known player's league is
                    // empty the next player's league becomes the starting label.
                    league = player.League;
                }
            }

            return league;

        }

        /// <summary>
        /// Applies the same folding as the LobbyPlayer overload to ongoing match players matched by
        /// ProfileId; "A1" and "A2" again give "A".
        /// </summary>
        public string GetLeague(List<OngoingMatchPlayer> players, List<Participant> participants)
        {
            List<Participant> knownPlayers = new List<Participant>();
            foreach (var player in players)
            {
                if (participants.Any(p => p.Id == player.ProfileId))
                {
                    knownPlayers.Add(participants.First(p => p.Id == player.ProfileId));
                }
            }

            if (knownPlayers.Count == 0)
            {
                return "";
            }
            else if (knownPlayers.Count == 1)
            {
                return knownPlayers.First().League;
            }

            string league = "";
            foreach (var player in knownPlayers)
            {
                if (league != "")
                {
                    if (league != player.League)
                    {
                        if (league.StartsWith(player.League.Substring(0, 1)))
                        {
                            league = player.League.Substring(0, 1);
                        }
                    }
                }
                else
                {
                    league = player.League;
                }
            }

            return league;

        }

        /// <summary>
        /// Applies the same folding as the other GetLeague overloads to lobby slots matched by
        /// their ProfileId.
        /// </summary>
        public string GetLeague(List<AoE2LobbySlot> players, List<Participant> participants)
        {
            List<Participant> knownPlayers = new List<Participant>();
            foreach (var player in players)
            {
                if (participants.Any(p => p.Id == player.ProfileId))
                {
                    knownPlayers.Add(participants.First(p => p.Id == player.ProfileId));
                }
            }

            if (knownPlayers.Count == 0)
            {
                return "";
            }
            else if (knownPlayers.Count == 1)
            {
                return knownPlayers.First().League;
            }

            string league = "";
            foreach (var player in knownPlayers)
            {
                if (league != "")
                {
                    if (league != player.League)
                    {
                        if (league.StartsWith(player.League.Substring(0, 1)))
                        {
                            league = player.League.Substring(0, 1);
                        }
                    }
                }
                else
                {
                    league = player.League;
                }
            }

            return league;

        }

        /// <summary>
        /// Keeps only the date part of dateTime and always appends midnight with a -00:00 offset,
        /// so the time of day and DateTimeKind are ignored; month and day are zero-padded, so month
        /// 5 and day 4 appear as "05" and "04", while the year is written without padding.
        /// </summary>
        public string GetGoogleDateTimeString(DateTime dateTime)
        {
            //2022-05-24T00:00:00-00:00
            return $"{dateTime.Year.ToString()}-{dateTime.Month.ToString("00")}-{dateTime.Day.ToString("00")}T00:00:00-00:00";
        }

        /// <summary>
        /// Cuts out the text between the first "Liga " and the last " - ": "Liga A1 - Foo vs Bar"
        /// gives "A1". When " - " is missing the length turns negative and Substring throws, and a
        /// null summary throws on IndexOf; in both cases the catch returns an empty string.
        /// </summary>
        public string GetLeagueFromCalendarItem(string summary)
        {
            try
            {
                int pFrom = summary.IndexOf("Liga ") + "Liga ".Length;
                int pTo = summary.LastIndexOf(" - ");
                return summary.Substring(pFrom, pTo - pFrom);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the text between the first "- " and the last " vs": in "Liga A1 - Foo vs Bar" the
        /// first "- " ends at index 10 and " vs" starts at index 13, giving "Foo". A missing " vs"
        /// makes the length negative, and that case and a null summary both return an empty string
        /// through the catch.
        /// </summary>
        public string GetPlayer1FromCalendarItem(string summary)
        {
            try
            {
                int pFrom = summary.IndexOf("- ") + "- ".Length;
                int pTo = summary.LastIndexOf(" vs");
                return summary.Substring(pFrom, pTo - pFrom);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns everything after the first " vs ": "Liga A1 - Foo vs Bar" gives "Bar". A null
        /// summary throws on IndexOf and the catch returns an empty string.
        /// </summary>
        public string GetPlayer2FromCalendarItem(string summary)
        {
            string player = "";
            try
            {
                player = summary;
                int pFrom = summary.IndexOf(" vs ") + " vs ".Length;
                player = player.Substring(pFrom, player.Length - pFrom);
            }
            catch (Exception ex)
            {
                player = "";
            }
            return player;
        }

        /// <summary>
        /// Returns the text before the first colon: "Live: abc" gives "Live". Without a colon
        /// IndexOf returns -1, so Substring throws and the catch returns an empty string; a null
        /// description ends the same way.
        /// </summary>
        public string GetCastTypeFromCalendarItem(string description)
        {
            try
            {
                return description.Substring(0, description.IndexOf(':'));
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Skips the first colon and the one character after it, two characters in all, and returns
        /// the rest: "Live: abc" has its colon at index 4, so the text starts at index 6 and gives
        /// "abc". The text before that colon is what GetCastTypeFromCalendarItem returns. A null
        /// description returns an empty string through the catch.
        /// </summary>
        public string GetCastUrlFromCalendarItem(string description)
        {
            string url = "";
            try
            {
                url = description;
                int pFrom = description.IndexOf(':') + ": ".Length;
                url = url.Substring(pFrom, url.Length - pFrom);
            }
            catch (Exception ex)
            {
                url = "";
            }
            return url;
        }

        /// <summary>
        /// Averages only players whose Rating has a value; a null Rating is left out of both the
        /// sum and the count, and if no player has a rating the result is an empty string.
        /// </summary>
        public string GetAverageMatchElo(List<LeaderboardMatchPlayer> matchPlayers)
        {
            var countPlayers = 0;
            var overallElo = 0;
            foreach (var p in matchPlayers)
            {
                if (p.Rating.HasValue)
                {
                    countPlayers++;
                    overallElo += p.Rating.Value;
                }
            }
            if(countPlayers > 0)
            {
                // Integer division truncates: ratings 1000 and 1001 sum to 2001, and 2001 / 2
                // shows "Ø 1000 Elo".
                return $"Ø {overallElo / countPlayers} Elo";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Here a rating of zero or below counts as missing and is left out; the same truncating
        /// average follows.
        /// </summary>
        public string GetAverageMatchElo(List<OngoingMatchPlayer> matchPlayers)
        {
            var countPlayers = 0;
            var overallElo = 0;
            foreach (var p in matchPlayers)
            {
                if (p.Rating > 0)
                {
                    countPlayers++;
                    overallElo += p.Rating;
                }
            }
            if (countPlayers > 0)
            {
                return $"Ø {overallElo / countPlayers} Elo";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Same averaging for lobby slots, counting only positive ratings: slots rated 1200, 0 and
        /// 1300 give 2500 / 2, shown as "Ø 1250 Elo".
        /// </summary>
        public string GetAverageMatchElo(List<AoE2LobbySlot> matchPlayers)
        {
            var countPlayers = 0;
            var overallElo = 0;
            foreach (var p in matchPlayers)
            {
                if (p.Rating > 0)
                {
                    countPlayers++;
                    overallElo += p.Rating;
                }
            }
            if (countPlayers > 0)
            {
                return $"Ø {overallElo / countPlayers} Elo";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Maps civ ids 1 to 43 to German civ names; 0, negative ids and ids above 43 give
        /// "Unbekannt".
        /// </summary>
        public string GetCivName(int civId)
        {
            switch (civId)
            {
                case 1:
                    return "Briten";
                case 2:
                    return "Franken";
                case 3:
                    return "Goten";
                case 4:
                    return "Teutonen";
                case 5:
                    return "Japaner";
                case 6:
                    return "Chinesen";
                case 7:
                    return "Byzantiner";
                case 8:
                    return "Perser";
                case 9:
                    return "Sarazenen";
                case 10:
                    return "Türken";
                case 11:
                    return "Wikinger";
                case 12:
                    return "Mongolen";
                case 13:
                    return "Kelten";
                case 14:
                    return "Spanier";
                case 15:
                    return "Azteken";
                case 16:
                    return "Maya";
                case 17:
                    return "Hunnen";
                case 18:
                    return "Koreaner";
                case 19:
                    return "Italiener";
                case 20:
                    return "Hindustani";
                case 21:
                    return "Inka";
                case 22:
                    return "Ungarn";
                case 23:
                    return "Slawen";
                case 24:
                    return "Portugiesen";
                case 25:
                    return "Äthiopier";
                case 26:
                    return "Malier";
                case 27:
                    return "Berber";
                case 28:
                    return "Khmer";
                case 29:
                    return "Malaien";
                case 30:
                    return "Burmesen";
                case 31:
                    return "Vietnamesen";
                case 32:
                    return "Bulgaren";
                case 33:
                    return "Tataren";
                case 34:
                    return "Kumanen";
                case 35:
                    return "Litauer";
                case 36:
                    return "Burgunder";
                case 37:
                    return "Sizilianer";
                case 38:
                    return "Polen";
                case 39:
                    return "Böhmen";
                case 40:
                    return "Draviden";
                case 41:
                    return "Bengalen";
                case 42:
                    return "Gurjara";
                case 43:
                    return "Römer";
                default:
                    return "Unbekannt";
            }
        }

        /// <summary>
        /// Uses a different numbering from GetCivName, running from 0 to 42, so the same id can
        /// name a different civ: 4 gives "Briten" here but "Teutonen" in GetCivName. Ids outside 0
        /// to 42 give "Unbekannt".
        /// </summary>
        public string GetOngoingCivName(int civId)
        {
            switch (civId)
            {
                case 0:
                    return "Azteken";
                case 1:
                    return "Bengalen";
                case 2:
                    return "Berber";
                case 3:
                    return "Böhmen";
                case 4:
                    return "Briten";
                case 5:
                    return "Bulgaren";
                case 6:
                    return "Burgunder";
                case 7:
                    return "Birmanen";
                case 8:
                    return "Byzantiner";
                case 9:
                    return "Kelten";
                case 10:
                    return "Chinesen";
                case 11:
                    return "Kumanen";
                case 12:
                    return "Draviden";
                case 13:
                    return "Äthiopier";
                case 14:
                    return "Franken";
                case 15:
                    return "Goten";
                case 16:
                    return "Gurjara";
                case 17:
                    return "Hunnen";
                case 18:
                    return "Inka";
                case 19:
                    return "Hindustani";
                case 20:
                    return "Italiener";
                case 21:
                    return "Japaner";
                case 22:
                    return "Khmer";
                case 23:
                    return "Koreaner";
                case 24:
                    return "Litauer";
                case 25:
                    return "Ungarn";
                case 26:
                    return "Malaien";
                case 27:
                    return "Malier";
                case 28:
                    return "Maya";
                case 29:
                    return "Mongolen";
                case 30:
                    return "Perser";
                case 31:
                    return "Polen";
                case 32:
                    return "Portugiesen";
                case 33:
                    return "Römer";
                case 34:
                    return "Sarazenen";
                case 35:
                    return "Sizilianer";
                case 36:
                    return "Slawen";
                case 37:
                    return "Spanier";
                case 38:
                    return "Tataren";
                case 39:
                    return "Teutonen";
                case 40:
                    return "Türken";
                case 41:
                    return "Vietnamesen";
                case 42:
                    return "Wikinger";
                default:
                    return "Unbekannt";
            }
        }
    }
}
