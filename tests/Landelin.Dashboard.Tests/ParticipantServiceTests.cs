/*
 * Checks that the participant service turns plain participant entries into participants and then
 * adds rating and Steam data fetched from the server the fixture starts. Only the first entry is
 * expected to get that data, while the other two stay without it.
 */
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Landelin.Dashboard.Tests;

public class ParticipantServiceTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public ParticipantServiceTests(StandInServer server) => this.server = server;

    [Fact]
    public async Task Only_the_type_3_rating_becomes_the_participants_elo_data()
    {
        // The context points every dashboard service URL at the running server, so the calls below
        // reach it over loopback.
        using var context = server.CreateContext();
        var service = context.Services.GetRequiredService<IParticipantService>();
        var participants = service.InitializeParticpants(
        [
            new JsonParticipant { Id = 1101, Name = "Ansgar", League = "1A", Alias = ["An"] },
            new JsonParticipant { Id = 1103, Name = "Clementine", League = "2A" },
            new JsonParticipant { Id = 9999, Name = "Niemand", League = "3" },
        ]);

        var result = await service.GetAoEDataAsync(participants);

        // Results are read by position, so the assertions rely on the output keeping the input
        // order.
        var ansgar = result[0];
        Assert.Equal(["An"], ansgar.Alias!);
        Assert.Equal((1850, 1901, 420, 230, 190, 54.8), (ansgar.AoE!.Rating, ansgar.AoE.HighestRating, ansgar.AoE.Matches, ansgar.AoE.MatchesWon, ansgar.AoE.MatchesLost, ansgar.AoE.MatchesWr));
        Assert.Equal(("76561190000001101", "steamdefault.jpg"), (ansgar.Steam!.Id, ansgar.Steam.ProfileImage));
        Assert.Null(result[1].AoE);
        Assert.Null(result[1].Steam);
        Assert.Null(result[2].AoE);
    }
}
