/*
 * Builds Participant objects from deserialized JSON entries, then adds rating and Steam data
 * fetched in one batched call through ILandeLinClient. InitializeParticpants produces the list
 * that GetAoEDataAsync then changes in place and returns.
 */
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Services
{
    public class ParticipantService : IParticipantService
    {
        private readonly ILandeLinClient landeLinClient;

        public ParticipantService(ILandeLinClient ppClient)
        {
            landeLinClient = ppClient;
        }

        public List<Participant> InitializeParticpants(List<JsonParticipant> jsonParticpants)
        {
            // Copies only the four identity fields, so AoE and Steam stay unset until
            // GetAoEDataAsync fills them.
            return jsonParticpants.Select(jsonParticpant => new Participant
            {
                Id = jsonParticpant.Id,
                Name = jsonParticpant.Name,
                League = jsonParticpant.League,
                Alias = jsonParticpant.Alias
            }).ToList();
        }

        public async Task<List<Participant>> GetAoEDataAsync(List<Participant> participants)
        {
            // An empty list skips the client call and comes back unchanged.
            if (participants.Count > 0)
            {
                // Sends every id in one comma-joined string, so ids 5 and 12 become "5,12".
                string pIds = string.Join(",", participants.Select(p => p.Id));

                var pAoEPlayer = await landeLinClient.GetPlayers(pIds);

                foreach (var participant in participants)
                {
                    // A participant with no matching returned player, or with null ratings, keeps
                    // its previous AoE and Steam values.
                    var pAoEPlayerMatch = pAoEPlayer.FirstOrDefault(p => p.Id == participant.Id);
                    if (pAoEPlayerMatch != null && pAoEPlayerMatch.Ratings != null)
                    {
                        // Only the rating entry whose Type is 3 is used, and if there is none the
                        // participant is left unchanged.
                        var _1v1Data = pAoEPlayerMatch.Ratings.FirstOrDefault(r => r.Type == 3);
                        if (_1v1Data != null)
                        {
                            participant.AoE = new AoEData
                            {
                                Id = participant.Id,
                                Rank = _1v1Data.Rank,
                                Rating = _1v1Data.Rating,
                                HighestRating = _1v1Data.HighestRating,
                                Matches = _1v1Data.Games,
                                MatchesWon = _1v1Data.Wins,
                                MatchesLost = _1v1Data.Losses,
                                MatchesWr = _1v1Data.Pct
                            };
                            participant.Steam = new SteamData
                            {
                                Id = pAoEPlayerMatch.ProfileId,
                                ProfileImage = pAoEPlayerMatch.Image
                            };
                        }
                    }
                }
            }
            return participants;
        }
    }
}
