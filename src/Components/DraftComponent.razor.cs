/*
 * Lists recent drafts from the injected client, keeping only those whose title contains a fixed
 * word, and reloads them on a 100-second loop. Initialization loads once and then starts the loop.
 * Each load sets a loading flag and re-renders before and after the fetch. Dispose cancels the
 * shared token, which stops the loop.
 */
using Microsoft.AspNetCore.Components;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Components
{
    public partial class DraftComponent : ComponentBase, IDisposable
    {
        [Parameter]
        public EventCallback GetRecentDraftsEvent { get; set; }
        [Inject]
        private IAoECMClient aoeCMClient { get; set; }
        [Inject]
        private IClipboardService ClipboardService { get; set; }
        [Inject]
        private IStringHelperService StringHelperService { get; set; }

        private List<Draft> recentDrafts = [];
        private DateTime lastDraftRefresh = DateTime.Now;
        private bool loadingRecentDrafts = false;
        /// <summary>
        /// Only Dispose cancels this token, and the refresh loop's wait observes it.
        /// </summary>
        private readonly CancellationTokenSource timerCancellation = new();

        protected override async Task OnInitializedAsync()
        {
            await GetRecentDrafts();
            // The timer loop is started without await so initialization can finish; it then
            // refreshes every 100 seconds until the component is disposed.
            DraftTimer();
        }

        private async Task GetRecentDrafts()
        {
            loadingRecentDrafts = true;
            // Rendering before the await lets the loading state appear while the fetch runs.
            StateHasChanged();
            
            List<Draft> drafts;
            try
            {
                drafts = await aoeCMClient.GetRecentDrafts();
            }
            catch (Exception)
            {
                // A failed fetch only clears the spinner; the previous rows and the refresh time stay.
                loadingRecentDrafts = false;
                StateHasChanged();
                return;
            }
            // The list is rebuilt on each successful fetch, so drafts that no longer match drop
            // out.
            recentDrafts = [];
            foreach (var draft in drafts)
            {
                // string.Contains is ordinal, so the match is case-sensitive.
                if (draft.Title.Contains("Plünderparty"))
                {
                    recentDrafts.Add(draft);
                }
            }
            lastDraftRefresh = DateTime.Now;
            loadingRecentDrafts = false;
            StateHasChanged();
        }

        private async Task CopyDraftUrl(string id)
        {
            var url = $"https://aoe2cm.net/spectate/{id}";
            await ClipboardService.WriteTextAsync(url);
        }

        private async Task DraftTimer()
        {
            using PeriodicTimer timer = new(TimeSpan.FromSeconds(100));
            // Once cancelled, the wait throws OperationCanceledException, which ends the loop.
            while (await timer.WaitForNextTickAsync(timerCancellation.Token))
            {
                // The fetch is awaited before the next wait, so a slow fetch pushes back the next
                // refresh.
                await GetRecentDrafts();
            }
        }

        public void Dispose() => timerCancellation.Cancel();
    }
}
