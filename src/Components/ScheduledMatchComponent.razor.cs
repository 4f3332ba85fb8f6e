using Microsoft.AspNetCore.Components;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Components
{
    /// <summary>
    /// Lists the league's upcoming matches from its calendar, with a link for each cast.
    /// </summary>
    public partial class ScheduledMatchComponent : ComponentBase
    {
        [Inject]
        private IGoogleCalendarClient googleCalendarClient { get; set; }
        [Inject]
        private IStringHelperService StringHelperService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }

        private List<ScheduledMatch> scheduledMatches = [];
        private bool loadingScheduledMatches = false;

        protected override async Task OnInitializedAsync()
        {
            loadingScheduledMatches = true;

            // The calendar id and key come from wwwroot/appsettings.json; only events from today on
            // are asked for.
            var calendar = await googleCalendarClient.GetGoogleCalendar(Configuration["GoogleCalendar:CalendarId"]!,
                Configuration["GoogleCalendar:Key"]!, StringHelperService.GetGoogleDateTimeString(DateTime.Now));
            foreach (var item in calendar.Items)
            {
                var match = new ScheduledMatch
                {
                    League = StringHelperService.GetLeagueFromCalendarItem(item.Summary),
                    Player1 = StringHelperService.GetPlayer1FromCalendarItem(item.Summary),
                    Player2 = StringHelperService.GetPlayer2FromCalendarItem(item.Summary),
                    MatchDateTime = item.Start.DateTime
                };
                // Each non-empty line of the description is one cast, written as "Type: URL".
                foreach (var line in (item.Description ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    match.Casts.Add(new ScheduledCast
                    {
                        CastType = StringHelperService.GetCastTypeFromCalendarItem(line),
                        CastUrl = StringHelperService.GetCastUrlFromCalendarItem(line)
                    });
                }
                scheduledMatches.Add(match);
            }

            loadingScheduledMatches = false;
        }
    }
}
