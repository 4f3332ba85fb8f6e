/*
 * Renders a Blazor modal that links player and league statistics to text sources in OBS and pushes
 * them over the OBS WebSocket connection. On start it loads the player list from one injected
 * client, then restores the connection settings, the known source names and the saved
 * field-to-source links from browser local storage. The connect button opens a socket and answers
 * the Hello with an Identify. It then asks for the scene list and each scene's items, and merges
 * the filtered text sources into the cache that feeds every source dropdown. Picking a player
 * fetches ranked numbers through the second client. The send button repeats the handshake and
 * writes one SetInputSettings request per linked field, reading the selectedScene* strings that
 * the dropdowns set and SaveObsMatching persists.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Landelin.Dashboard.Interfaces;
using Landelin.Dashboard.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Landelin.Dashboard.Components
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree rather than from a template, so every
    /// element, attribute and handler below is emitted through RenderTreeBuilder calls. All state
    /// lives in private fields of this one instance: the player list, the two ranked snapshots, the
    /// chosen ids and the OBS source name linked to each displayed value.
    /// </summary>
    public class OBSComponent : ComponentBase
    {
        [Inject]
        private ILocalStorageService localStorage { get; set; } = null!;

        [Inject]
        private ISupabaseClient supabaseClient { get; set; } = null!;

        [Inject]
        private ILandeLinClient landeLinClient { get; set; } = null!;

        /// <summary>
        /// Filled once in OnInitializedAsync and not reloaded afterwards. It supplies the player
        /// dropdown options and the PP values, which are looked up by Aoe2id each time a row
        /// renders or data is sent.
        /// </summary>
        private List<LandelinPlayer> landelinPlayers = [];
        /// <summary>
        /// Fixed choices for the league dropdown. The selected text is parsed into the nullable int
        /// selectedLeague by the binder, so "7" becomes 7, and that number is what gets written to
        /// OBS.
        /// </summary>
        private List<string> leagues = ["1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12"];

        /// <summary>
        /// Replaced with a new instance on every player 1 selection, so values from a previously
        /// chosen player never mix with the new ones. Until the first selection all numbers are 0.
        /// </summary>
        private RankedPlayer rankedPlayer1 = new();

        private RankedPlayer rankedPlayer2 = new();

        /// <summary>
        /// Each selectedScene* string holds the name of the OBS text source linked to one value,
        /// not the value itself. An empty string means no source is linked, and the send step skips
        /// that value.
        /// </summary>
        private string selectedSceneLeague = string.Empty;

        private string selectedScenePlayer1Name = string.Empty;
        private string selectedScenePlayer2Name = string.Empty;

        /// <summary>
        /// PP sources for player 1; the values they receive come from the LandelinPlayer record
        /// with the same Aoe2id.
        /// </summary>
        private string selectedScenePlayer1PPGames = string.Empty;
        private string selectedScenePlayer1PPWins = string.Empty;
        private string selectedScenePlayer1PPDefeats = string.Empty;
        private string selectedScenePlayer1PPWinRate = string.Empty;
        private string selectedScenePlayer1PPSeasons = string.Empty;

        private string selectedScenePlayer2PPGames = string.Empty;
        private string selectedScenePlayer2PPWins = string.Empty;
        private string selectedScenePlayer2PPDefeats = string.Empty;
        private string selectedScenePlayer2PPWinRate = string.Empty;
        private string selectedScenePlayer2PPSeasons = string.Empty;

        /// <summary>
        /// Ranked sources for player 1; the values they receive come from rankedPlayer1 rather than
        /// from landelinPlayers.
        /// </summary>
        private string selectedScenePlayer1Games = string.Empty;
        private string selectedScenePlayer1Wins = string.Empty;
        private string selectedScenePlayer1Defeats = string.Empty;
        private string selectedScenePlayer1WinRate = string.Empty;
        private string selectedScenePlayer1Elo = string.Empty;
        private string selectedScenePlayer1MaxElo = string.Empty;

        private string selectedScenePlayer2Games = string.Empty;
        private string selectedScenePlayer2Wins = string.Empty;
        private string selectedScenePlayer2Defeats = string.Empty;
        private string selectedScenePlayer2WinRate = string.Empty;
        private string selectedScenePlayer2Elo = string.Empty;
        private string selectedScenePlayer2MaxElo = string.Empty;

        /// <summary>
        /// Holds the Aoe2id of the chosen player, not a list index. It stays null until a player is
        /// picked, and every data row hides its value while it is null.
        /// </summary>
        private int? selectedPlayer1;
        private int? selectedPlayer2;
        private int? selectedLeague;

        /// <summary>
        /// Collects matching source names during one scan before they are merged into
        /// obsSceneCache. It is cleared when a scene list reply arrives, so each scan starts from
        /// empty.
        /// </summary>
        private List<OBSSceneCache> obsSceneCacheTemp = [];
        /// <summary>
        /// True while the connect-and-scan run is in progress. It disables the connect button and
        /// both action buttons and shows the spinner.
        /// </summary>
        private bool isGetObsData;
        /// <summary>
        /// Number of scenes in the last scene list reply; a scan is complete when sceneItemCount
        /// reaches this value.
        /// </summary>
        private int sceneCount = 0;
        /// <summary>
        /// Counts item list replies received in the current scan and is set back to 0 both when a
        /// new scene list arrives and after the merge.
        /// </summary>
        private int sceneItemCount = 0;
        /// <summary>
        /// Replaced by the stored copy in OnInitializedAsync when one exists. The input fields
        /// write into this same object, and GetObsData stores it before connecting.
        /// </summary>
        private OBSSettings obsSettings = new();
        /// <summary>
        /// The source names offered in every source dropdown. Loaded from local storage at start,
        /// rebuilt by a scan and stored again under the same key once the scan's socket has closed.
        /// </summary>
        private List<OBSSceneCache> obsSceneCache = [];
        /// <summary>
        /// Persisted list of FieldName/OBSName pairs. FieldName is the nameof text of one
        /// selectedScene* field, so the stored links are keyed by those field names.
        /// </summary>
        private List<OBSSceneMatch> obsSceneMatch = new();

        /// <summary>
        /// Builds the modal in three blocks: connection settings with the scan button, the match
        /// selection for two players and a league, and one data row per statistic. Each row pairs a
        /// source dropdown with the current value. Helper output is wrapped in OpenRegion so each
        /// helper can number its own frames from 0 without clashing with the sequence numbers used
        /// here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal modal-xl fade");
            builder.AddAttribute(2, "id", "obsModal");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "obsModalLabel");
            builder.AddAttribute(5, "aria-hidden", "true");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal-dialog");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-content");
            builder.AddMarkupContent(10, "<div class=\"modal-header\"><h1 class=\"modal-title fs-5\" id=\"obsModalLabel\">OBS Schnittstelle</h1><button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Schließen\"></button></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "modal-body");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "container");

            builder.AddMarkupContent(15, "<div class=\"row mb-2\"><div class=\"col\"><h4>OBS WebSocket Einstellungen</h4></div></div>");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row mb-3 pb-3 border-bottom");
            // A region gives the helper its own sequence number space; without it the helper's
            // numbers 0 to 11 would collide with the numbers of this method.
            builder.OpenRegion(18);
            BuildSettingsInput(builder, "ObsIp", null, "Beispiel: 127.0.0.1, localhost, ...", "OBS IP-Adresse", obsSettings.IP, value => obsSettings.IP = value);
            builder.CloseRegion();
            builder.OpenRegion(19);
            BuildSettingsInput(builder, "ObsPort", null, "Beispiel: 4455", "OBS Port", obsSettings.Port, value => obsSettings.Port = value);
            builder.CloseRegion();
            builder.OpenRegion(20);
            BuildSettingsInput(builder, "ObsPassword", "password", "Beispiel: ********", "OBS Passwort", obsSettings.Password, value => obsSettings.Password = value);
            builder.CloseRegion();
            builder.OpenRegion(21);
            BuildSettingsInput(builder, "ObsFilter", null, "Beispiel: PP", "Filter", obsSettings.Filter, value => obsSettings.Filter = value);
            builder.CloseRegion();
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-grid h-100");
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "type", "button");
            builder.AddAttribute(28, "class", "btn btn-secondary btn-sm");
            // Blazor omits a boolean attribute set to false, so the button is enabled whenever no
            // scan is running.
            builder.AddAttribute(29, "disabled", isGetObsData);
            // GetObsData is awaited by the event callback, and the component re-renders once it
            // finishes, which removes the spinner.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetObsData));
            if (isGetObsData)
            {
                builder.AddMarkupContent(31, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
            }
            builder.AddMarkupContent(32, " Verbindung testen, Quellen laden und speichern");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(33, "<div class=\"row mb-2\"><div class=\"col\"><h4>Match</h4></div></div>");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "row mb-2");
            builder.OpenRegion(36);
            // The binder parses the option's value into a nullable int before calling this lambda.
            // The ranked data is then awaited, and the component re-renders after the callback
            // completes, so the ranked cells show the new numbers.
            BuildPlayerSelect(builder, "player1Select", "Player 1 Select", "Spieler 1", selectedPlayer1, async value =>
            {
                selectedPlayer1 = value;
                await GetPlayer1Data();
            });
            builder.CloseRegion();
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "form-floating");
            builder.OpenElement(41, "select");
            builder.AddAttribute(42, "id", "leagueSelect");
            builder.AddAttribute(43, "class", "form-select");
            builder.AddAttribute(44, "aria-label", "League Select");
            // The league select is written inline instead of through BuildPlayerSelect because its
            // options come from the fixed leagues list and changing it triggers no fetch.
            builder.AddAttribute(45, "value", BindConverter.FormatValue(selectedLeague));
            builder.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, new Action<int?>(value => selectedLeague = value), selectedLeague));
            // Marks value as the attribute the onchange handler keeps in sync, so the renderer
            // treats the DOM value as updated by the user.
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(47, "option");
            builder.AddAttribute(48, "selected");
            builder.AddMarkupContent(49, "Liga auswählen...");
            builder.CloseElement();
            // Each option reuses sequence numbers 50 to 52, the usual pattern for markup emitted
            // inside a loop.
            foreach (string league in leagues)
            {
                builder.OpenElement(50, "option");
                builder.AddAttribute(51, "value", league);
                builder.AddContent(52, league);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(53, "<label for=\"leagueSelect\">Liga</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenRegion(54);
            BuildPlayerSelect(builder, "player2Select", "Player 2 Select", "Spieler 2", selectedPlayer2, async value =>
            {
                selectedPlayer2 = value;
                await GetPlayer2Data();
            });
            builder.CloseRegion();
            builder.CloseElement();

            builder.AddMarkupContent(55, "<div class=\"row mb-2\"><div class=\"col\"><h4>Daten</h4></div></div>");

            builder.OpenRegion(56);
            // The value lambdas are evaluated only when the matching HasValue flag is true, so
            // GetSelectedPlayer is never called without a selected id.
            BuildDataRow(builder, "Name",
                selectedScenePlayer1Name, value => selectedScenePlayer1Name = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Name,
                selectedScenePlayer2Name, value => selectedScenePlayer2Name = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Name);
            builder.CloseRegion();
            builder.OpenRegion(57);
            BuildDataRow(builder, "PP Spiele",
                selectedScenePlayer1PPGames, value => selectedScenePlayer1PPGames = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Games,
                selectedScenePlayer2PPGames, value => selectedScenePlayer2PPGames = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Games);
            builder.CloseRegion();
            builder.OpenRegion(58);
            BuildDataRow(builder, "PP Siege",
                selectedScenePlayer1PPWins, value => selectedScenePlayer1PPWins = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Wins,
                selectedScenePlayer2PPWins, value => selectedScenePlayer2PPWins = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Wins);
            builder.CloseRegion();
            builder.OpenRegion(59);
            // Defeats are derived rather than stored. With Games 10 and Wins 6 the cell shows 4,
            // the same difference the send step writes to OBS.
            BuildDataRow(builder, "PP Niederlagen",
                selectedScenePlayer1PPDefeats, value => selectedScenePlayer1PPDefeats = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Games - GetSelectedPlayer(selectedPlayer1).Wins,
                selectedScenePlayer2PPDefeats, value => selectedScenePlayer2PPDefeats = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Games - GetSelectedPlayer(selectedPlayer2).Wins);
            builder.CloseRegion();
            builder.OpenRegion(60);
            // The suffix is appended after the number, so a win rate of 55.5 is displayed as 55.5
            // %.
            BuildDataRow(builder, "PP WinRate",
                selectedScenePlayer1PPWinRate, value => selectedScenePlayer1PPWinRate = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Winrate,
                selectedScenePlayer2PPWinRate, value => selectedScenePlayer2PPWinRate = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Winrate,
                " %");
            builder.CloseRegion();
            builder.OpenRegion(61);
            BuildDataRow(builder, "PP Saisons",
                selectedScenePlayer1PPSeasons, value => selectedScenePlayer1PPSeasons = value, selectedPlayer1.HasValue, () => GetSelectedPlayer(selectedPlayer1).Seasons,
                selectedScenePlayer2PPSeasons, value => selectedScenePlayer2PPSeasons = value, selectedPlayer2.HasValue, () => GetSelectedPlayer(selectedPlayer2).Seasons);
            builder.CloseRegion();
            builder.OpenRegion(62);
            // The league is one shared value, so no second setter is passed. The right column
            // shows the league again next to an empty placeholder instead of a second dropdown.
            BuildDataRow(builder, "PP Liga",
                selectedSceneLeague, value => selectedSceneLeague = value, selectedLeague.HasValue, () => selectedLeague,
                null, null, selectedLeague.HasValue, () => selectedLeague);
            builder.CloseRegion();
            builder.OpenRegion(63);
            // Ranked cells read rankedPlayer1 and rankedPlayer2, which are filled asynchronously
            // after selection. Until the fetch completes they show the previous snapshot or zeros.
            BuildDataRow(builder, "Ranked Spiele",
                selectedScenePlayer1Games, value => selectedScenePlayer1Games = value, selectedPlayer1.HasValue, () => rankedPlayer1.Games,
                selectedScenePlayer2Games, value => selectedScenePlayer2Games = value, selectedPlayer2.HasValue, () => rankedPlayer2.Games);
            builder.CloseRegion();
            builder.OpenRegion(64);
            BuildDataRow(builder, "Ranked Siege",
                selectedScenePlayer1Wins, value => selectedScenePlayer1Wins = value, selectedPlayer1.HasValue, () => rankedPlayer1.Wins,
                selectedScenePlayer2Wins, value => selectedScenePlayer2Wins = value, selectedPlayer2.HasValue, () => rankedPlayer2.Wins);
            builder.CloseRegion();
            builder.OpenRegion(65);
            BuildDataRow(builder, "Ranked Niederlagen",
                selectedScenePlayer1Defeats, value => selectedScenePlayer1Defeats = value, selectedPlayer1.HasValue, () => rankedPlayer1.Defeats,
                selectedScenePlayer2Defeats, value => selectedScenePlayer2Defeats = value, selectedPlayer2.HasValue, () => rankedPlayer2.Defeats);
            builder.CloseRegion();
            builder.OpenRegion(66);
            BuildDataRow(builder, "Ranked WinRate",
                selectedScenePlayer1WinRate, value => selectedScenePlayer1WinRate = value, selectedPlayer1.HasValue, () => rankedPlayer1.Winrate,
                selectedScenePlayer2WinRate, value => selectedScenePlayer2WinRate = value, selectedPlayer2.HasValue, () => rankedPlayer2.Winrate,
                " %");
            builder.CloseRegion();
            builder.OpenRegion(67);
            BuildDataRow(builder, "Ranked Elo",
                selectedScenePlayer1Elo, value => selectedScenePlayer1Elo = value, selectedPlayer1.HasValue, () => rankedPlayer1.Elo,
                selectedScenePlayer2Elo, value => selectedScenePlayer2Elo = value, selectedPlayer2.HasValue, () => rankedPlayer2.Elo);
            builder.CloseRegion();
            builder.OpenRegion(68);
            BuildDataRow(builder, "Ranked MaxElo",
                selectedScenePlayer1MaxElo, value => selectedScenePlayer1MaxElo = value, selectedPlayer1.HasValue, () => rankedPlayer1.MaxElo,
                selectedScenePlayer2MaxElo, value => selectedScenePlayer2MaxElo = value, selectedPlayer2.HasValue, () => rankedPlayer2.MaxElo);
            builder.CloseRegion();

            // The left button only stores the current links in local storage; the right one opens
            // a new socket and sends the values. Sending does not save the links.
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "row");
            builder.OpenRegion(71);
            BuildActionButton(builder, "Zuweisung speichern", SaveObsMatching);
            builder.CloseRegion();
            builder.OpenRegion(72);
            BuildActionButton(builder, "Daten an OBS senden", SendObsData);
            builder.CloseRegion();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one floating-label input bound to a settings property. A null type leaves the
        /// attribute out, so the browser renders a plain text input. The setter runs on change,
        /// meaning when the field loses focus, not on each keystroke.
        /// </summary>
        private void BuildSettingsInput(RenderTreeBuilder builder, string id, string? type, string title, string label, string? value, Action<string> setValue)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-floating");
            builder.OpenElement(4, "input");
            if (type is not null)
            {
                builder.AddAttribute(5, "type", type);
            }
            builder.AddAttribute(6, "class", "form-control");
            builder.AddAttribute(7, "id", id);
            builder.AddAttribute(8, "title", title);
            builder.AddAttribute(9, "value", BindConverter.FormatValue(value));
            // The binder converts the input's string back to the property type and calls setValue,
            // which writes into the shared obsSettings object.
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(11, $"<label for=\"floatingInput\">{label}</label>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a player dropdown whose options are sorted by name but whose values are Aoe2id
        /// numbers. The binder therefore hands the caller's async setter the id, not the displayed
        /// name.
        /// </summary>
        private void BuildPlayerSelect(RenderTreeBuilder builder, string id, string ariaLabel, string label, int? value, Func<int?, Task> setValue)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-floating");
            builder.OpenElement(4, "select");
            builder.AddAttribute(5, "id", id);
            builder.AddAttribute(6, "class", "form-select");
            builder.AddAttribute(7, "aria-label", ariaLabel);
            builder.AddAttribute(8, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "selected");
            builder.AddMarkupContent(12, "Spieler auswählen...");
            builder.CloseElement();
            // Sorting happens on every render, so the order follows the current contents of
            // landelinPlayers.
            foreach (var player in landelinPlayers.OrderBy(p => p.Name))
            {
                builder.OpenElement(13, "option");
                builder.AddAttribute(14, "value", player.Aoe2id);
                builder.AddContent(15, player.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(16, $"<label for=\"{id}\">{label}</label>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one statistic as a mirrored row: player 1's source dropdown then its value on
        /// the left, the label in the middle, and player 2's value then its source dropdown on the
        /// right. Passing a null player 2 setter replaces the right dropdown with an empty column
        /// of the same width, which keeps the grid aligned.
        /// </summary>
        private void BuildDataRow(RenderTreeBuilder builder, string label,
            string player1Source, Action<string> setPlayer1Source, bool showPlayer1, Func<object?> player1Value,
            string? player2Source, Action<string>? setPlayer2Source, bool showPlayer2, Func<object?> player2Value,
            string suffix = "")
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-5 border-end");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenRegion(6);
            BuildSourceSelect(builder, player1Source, setPlayer1Source);
            builder.CloseRegion();
            builder.OpenRegion(7);
            BuildValueCell(builder, showPlayer1, player1Value, suffix);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, $"<div class=\"col-2 text-center\"><p class=\"text-white\"><strong>{label}</strong></p></div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-5 border-start");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.OpenRegion(13);
            BuildValueCell(builder, showPlayer2, player2Value, suffix);
            builder.CloseRegion();
            if (setPlayer2Source is not null)
            {
                builder.OpenRegion(14);
                // A null source string is shown as the empty choice, which matches the unlinked
                // state.
                BuildSourceSelect(builder, player2Source ?? string.Empty, setPlayer2Source);
                builder.CloseRegion();
            }
            else
            {
                builder.AddMarkupContent(15, "<div class=\"col-8\"></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a dropdown of cached OBS source names sorted by name. The chosen name is written
        /// straight into one selectedScene* field through setValue.
        /// </summary>
        private void BuildSourceSelect(RenderTreeBuilder builder, string value, Action<string> setValue)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-8");
            builder.OpenElement(2, "select");
            builder.AddAttribute(3, "class", "form-select");
            builder.AddAttribute(4, "aria-label", "Source Select");
            builder.AddAttribute(5, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(7, "option");
            // The empty value unlinks the field; sending skips fields without a source.
            builder.AddAttribute(8, "value", string.Empty);
            builder.AddAttribute(9, "selected");
            builder.AddContent(10, "Keine Quelle");
            builder.CloseElement();
            // A stored link whose source is absent from the cache has no matching option; the
            // field keeps its string until the user picks again or it is saved.
            foreach (var source in obsSceneCache.OrderBy(s => s.Name))
            {
                builder.OpenElement(11, "option");
                builder.AddAttribute(12, "value", source.Name);
                builder.AddContent(13, source.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The value delegate is invoked only when visible is true. This lets callers pass lookups
        /// that would throw without a selection; a hidden cell still renders its empty column so
        /// the row layout stays fixed.
        /// </summary>
        private static void BuildValueCell(RenderTreeBuilder builder, bool visible, Func<object?> value, string suffix)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-4");
            if (visible)
            {
                builder.OpenElement(2, "p");
                builder.AddAttribute(3, "class", "text-white");
                builder.AddContent(4, value());
                if (!string.IsNullOrEmpty(suffix))
                {
                    builder.AddContent(5, suffix);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// All action buttons share the isGetObsData flag, so both are disabled while a scan is
        /// running.
        /// </summary>
        private void BuildActionButton(RenderTreeBuilder builder, string text, Func<Task> onClick)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-grid");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "disabled", isGetObsData);
            builder.AddAttribute(7, "class", "btn btn-secondary");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(9, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// First throws when no player has this id. Every call is guarded by HasValue on the same
        /// selection, and ids come only from options built from landelinPlayers.
        /// </summary>
        private LandelinPlayer GetSelectedPlayer(int? aoe2Id) => landelinPlayers.First(p => p.Aoe2id == aoe2Id);

        /// <summary>
        /// Runs once before the first render. Players are loaded first so the dropdowns can be
        /// filled, then each stored key is either read or, when missing, written with the current
        /// default so later reads find it. LoadObsMatching runs last because it assigns the
        /// selectedScene* fields the dropdowns display.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            landelinPlayers = await supabaseClient.GetVeltelinDataAsync();

            if (await localStorage.ContainKeyAsync("obsSettings"))
            {
                obsSettings = await localStorage.GetItemAsync<OBSSettings>("obsSettings");
            }
            else
            {
                await localStorage.SetItemAsync("obsSettings", obsSettings);
            }

            if (await localStorage.ContainKeyAsync("obsSceneCache"))
            {
                obsSceneCache = await localStorage.GetItemAsync<List<OBSSceneCache>>("obsSceneCache");
            }
            else
            {
                await localStorage.SetItemAsync("obsSceneCache", obsSceneCache);
            }

            await LoadObsMatching();
        }

        /// <summary>
        /// Connects, lets the message handlers run the full scan, and stores the updated cache
        /// after the socket leaves the Open state. A null IP or port ends the call before anything
        /// is stored or opened.
        /// </summary>
        private async Task GetObsData()
        {
            if (obsSettings.IP is null || obsSettings.Port is null)
            {
                return;
            }

            // The settings are stored before connecting, so edited values persist even when the
            // connection attempt then fails.
            await localStorage.SetItemAsync("obsSettings", obsSettings);

            ClientWebSocket ws = new();

            try
            {
                Uri uri = new($"ws://{obsSettings.IP}:{obsSettings.Port}");
                await ws.ConnectAsync(uri, CancellationToken.None);
                // One buffer serves every receive, and only the first result.Count bytes of it are
                // decoded for each message.
                byte[] buffer = new byte[1000000];

                // The busy flag is set only after ConnectAsync succeeds; StateHasChanged is needed
                // because the rest of this method is still awaiting and the automatic re-render
                // comes only at its end.
                isGetObsData = true;

                StateHasChanged();

                // Each handled message may send further requests on the same socket. The loop ends
                // when either side closes the connection, which the scan step does after the last
                // item list reply.
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    // On a close frame from OBS the client completes the close handshake, and
                    // continue re-tests the state, which is then no longer Open, so the loop
                    // exits.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        continue;
                    }

                    await HandleObsMessageAsync(buffer, result.Count, ws);
                }

                // Reached only when the loop ends without an exception, so an interrupted scan
                // does not overwrite the stored cache.
                await localStorage.SetItemAsync("obsSceneCache", obsSceneCache);

                Console.WriteLine("Connection closed.");
            }
            finally
            {
                // The busy flag is cleared however the loop ends, also with an exception.
                isGetObsData = false;
                // Re-renders so the spinner disappears and the buttons are enabled again.
                StateHasChanged();
                ws?.Dispose();
            }
        }

        /// <summary>
        /// Runs the same handshake as GetObsData but with the send handler, which writes the linked
        /// values after Identified and then closes the socket. It does not set the busy flag and
        /// stores nothing.
        /// </summary>
        private async Task SendObsData()
        {
            if (obsSettings.IP is null || obsSettings.Port is null)
            {
                return;
            }

            ClientWebSocket ws = new();

            try
            {
                Uri uri = new($"ws://{obsSettings.IP}:{obsSettings.Port}");
                await ws.ConnectAsync(uri, CancellationToken.None);
                byte[] buffer = new byte[1000000];

                StateHasChanged();

                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        continue;
                    }

                    // Replies OBS sends for the SetInputSettings requests arrive here too and pass
                    // through the handler without any action.
                    await HandleObsSendMessageAsync(buffer, result.Count, ws);
                }

                Console.WriteLine("Connection closed.");
            }
            finally
            {
                ws?.Dispose();
            }
        }

        /// <summary>
        /// Reads the op field of each incoming message and routes it: Hello to authentication,
        /// Identified to the scene list request, RequestResponse to scan handling. Messages with
        /// any other op are read and left without action.
        /// </summary>
        private async Task HandleObsMessageAsync(byte[] buffer, int count, ClientWebSocket ws)
        {
            string message = Encoding.UTF8.GetString(buffer, 0, count);
            try
            {
                // GetProperty throws when op is missing; the catch below rethrows, so the
                // exception leaves GetObsData through its finally block.
                JsonElement element = JsonDocument.Parse(message).RootElement;
                element = element.GetProperty("op");
                var operand = element.GetInt32();

                if (operand == (int)OBSOperand.Hello)
                {
                    await ParseAuthMessage(message, ws);
                    return;
                }

                if (operand == (int)OBSOperand.Identified)
                {
                    await ReceivedNegotiationMessage(message, ws);
                    return;
                }

                if (operand == (int)OBSOperand.RequestResponse)
                {
                    await ReceivedClientRequestResponse(message, ws);
                    return;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same routing as HandleObsMessageAsync, except Identified leads to sending values and
        /// RequestResponse messages are not handled.
        /// </summary>
        private async Task HandleObsSendMessageAsync(byte[] buffer, int count, ClientWebSocket ws)
        {
            string message = Encoding.UTF8.GetString(buffer, 0, count);
            try
            {
                JsonElement element = JsonDocument.Parse(message).RootElement;
                element = element.GetProperty("op");
                var operand = element.GetInt32();

                if (operand == (int)OBSOperand.Hello)
                {
                    await ParseAuthMessage(message, ws);
                    return;
                }

                if (operand == (int)OBSOperand.Identified)
                {
                    await ReceivedNegotiationSendMessage(message, ws);
                    return;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles replies during a scan in two stages. The GetSceneList reply fans out one
        /// GetSceneItemList request per scene; each item list reply adds matching sources to the
        /// temporary list, and the last one merges that list into the cache and closes the socket.
        /// </summary>
        private async Task ReceivedClientRequestResponse(string message, ClientWebSocket ws)
        {
            using JsonDocument doc = JsonDocument.Parse(message);
            string requestType = string.Empty;

            // Any missing property leaves requestType empty instead of throwing, and the check
            // below handles that case.
            try
            {
                JsonElement element = doc.RootElement;
                element = element.GetProperty("d");
                element = element.GetProperty("requestType");
                requestType = element.GetString() ?? string.Empty;
            }
            catch (Exception)
            {
            }

            // A reply without a request type closes the socket with an error status, which also
            // ends the receive loop in GetObsData.
            if (string.IsNullOrEmpty(requestType))
            {
                await ws.CloseAsync(WebSocketCloseStatus.InternalServerError, string.Empty, CancellationToken.None);
                return;
            }

            if (requestType == "GetSceneList")
            {
                OBSSceneResponse? response = JsonSerializer.Deserialize<OBSSceneResponse>(message);
                // The scene count is taken before any item list request is sent, so the completion
                // test below compares against a fixed number.
                sceneCount = response.Body.ResponseData.Scenes.Count;
                // The temporary list and the reply counter are reset on every scan, so nothing
                // from an earlier scan carries over.
                obsSceneCacheTemp.Clear();
                sceneItemCount = 0;

                // The handler awaits all sends and delays before returning, and the receive loop
                // reads nothing meanwhile. With 5 scenes the item list replies are handled only
                // after about 5 seconds.
                foreach (OBSScene scene in response.Body.ResponseData.Scenes)
                {
                    OBSSceneItemRequest sceneItemRequest = new()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SceneItemRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "GetSceneItemList",
                            RequestData = new SceneItemRequestData { SceneName = scene.Name }
                        }
                    };

                    byte[] buffer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(sceneItemRequest));
                    await ws.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Text, true, CancellationToken.None);

                    await Task.Delay(1000);
                }
            }

            // Each item list reply counts as one scene, whatever the number of matching items in
            // it.
            if (requestType == "GetSceneItemList")
            {
                OBSSceneItemResponse? response = JsonSerializer.Deserialize<OBSSceneItemResponse>(message);
                foreach (OBSSceneItem sceneItem in response.Body.ResponseData.SceneItems)
                {
                    // Only scene items with this exact InputKind are considered; every other
                    // source kind is ignored.
                    if (sceneItem.InputKind == "text_gdiplus_v2")
                    {
                        // An empty filter keeps every item of that kind. Otherwise the filter is
                        // matched as a case-insensitive substring, so filter "pp" keeps "Spieler1
                        // PP Siege" but drops "Spieler1 Elo".
                        if (!string.IsNullOrEmpty(obsSettings.Filter))
                        {
                            if (sceneItem.SourceName.Contains(obsSettings.Filter, StringComparison.OrdinalIgnoreCase))
                            {
                                obsSceneCacheTemp.Add(new OBSSceneCache { Name = sceneItem.SourceName });
                            }
                        }
                        else
                        {
                            obsSceneCacheTemp.Add(new OBSSceneCache { Name = sceneItem.SourceName });
                        }
                    }
                }

                // One count per scene reply. The counter is reset to 0 once all replies are in.
                sceneItemCount++;
                if (sceneItemCount == sceneCount)
                {
                    // The merge keeps existing cache objects and changes only membership. With
                    // cache {A, B} and scan result {B, C}, A is removed and C is added, giving {B,
                    // C}.
                    obsSceneCache.RemoveAll(scene => !obsSceneCacheTemp.Any(temp => temp.Name == scene.Name));

                    foreach (var tempScene in obsSceneCacheTemp)
                    {
                        // A source placed in several scenes appears several times in the temporary
                        // list; this check adds its name to the cache only once.
                        if (!obsSceneCache.Any(scene => scene.Name == tempScene.Name))
                        {
                            obsSceneCache.Add(tempScene);
                        }
                    }

                    sceneItemCount = 0;
                    // The client starts the close here; the receive loop then sees the socket no
                    // longer Open, exits and stores the cache.
                    await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Sends the first request of a scan, a GetSceneList with a fresh request id. The reply is
        /// routed by requestType rather than by this id.
        /// </summary>
        private async Task GetObsScenes(ClientWebSocket ws)
        {
            OBSSceneRequest request = new()
            {
                Op = (int)OBSOperand.Request,
                Body = new SceneRequestD
                {
                    RequestId = Guid.NewGuid().ToString(),
                    RequestType = "GetSceneList"
                }
            };

            byte[] buffer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(request));
            await ws.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// Called when OBS confirms the Identify message; the connection may accept requests from
        /// then on, so the scan starts here.
        /// </summary>
        private async Task ReceivedNegotiationMessage(string message, ClientWebSocket ws)
        {
            await GetObsScenes(ws);
        }

        /// <summary>
        /// Collects one SetInputSettings request per linked field in a fixed order: player 1's PP
        /// and ranked fields, player 2's, then the league. A field is skipped when its player or
        /// league is not selected or its source string is empty. The requests are sent one after
        /// another, and the socket is closed after a short pause.
        /// </summary>
        private async Task ReceivedNegotiationSendMessage(string message, ClientWebSocket ws)
        {
            List<OBSInputRequest> inputRequests = [];
            if (selectedPlayer1 is not null)
            {
                // First throws if the selected id is no longer in landelinPlayers. This matches
                // the id used by the select options.
                var player = landelinPlayers.First(p => p.Aoe2id == selectedPlayer1);

                if (!string.IsNullOrEmpty(selectedScenePlayer1Name))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1Name, InputSettings = new SetInputRequestDataSettings { Text = player.Name } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1PPGames))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1PPGames, InputSettings = new SetInputRequestDataSettings { Text = player.Games.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1PPWins))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1PPWins, InputSettings = new SetInputRequestDataSettings { Text = player.Wins.ToString() } }
                        }
                    });
                }

                // Defeats are computed as Games minus Wins, matching the value shown in the data
                // row.
                if (!string.IsNullOrEmpty(selectedScenePlayer1PPDefeats))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1PPDefeats, InputSettings = new SetInputRequestDataSettings { Text = (player.Games - player.Wins).ToString() } }
                        }
                    });
                }

                // The text carries the suffix shown in the dialog; a win rate of 55.5 is sent as
                // "55.5 %".
                if (!string.IsNullOrEmpty(selectedScenePlayer1PPWinRate))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1PPWinRate, InputSettings = new SetInputRequestDataSettings { Text = player.Winrate.ToString() + " %" } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1PPSeasons))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1PPSeasons, InputSettings = new SetInputRequestDataSettings { Text = player.Seasons.ToString() } }
                        }
                    });
                }

                // Ranked values come from rankedPlayer1. If the chosen player had no rating entry
                // of Type 3, this sends 0.
                if (!string.IsNullOrEmpty(selectedScenePlayer1Games))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1Games, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.Games.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1Wins))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1Wins, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.Wins.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1Defeats))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1Defeats, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.Defeats.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1WinRate))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1WinRate, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.Winrate.ToString() + " %" } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1Elo))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1Elo, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.Elo.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer1MaxElo))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer1MaxElo, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer1.MaxElo.ToString() } }
                        }
                    });
                }
            }

            // Mirrors the player 1 block with player 2's links, player record and ranked snapshot.
            if (selectedPlayer2 is not null)
            {
                var player = landelinPlayers.First(p => p.Aoe2id == selectedPlayer2);

                if (!string.IsNullOrEmpty(selectedScenePlayer2Name))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2Name, InputSettings = new SetInputRequestDataSettings { Text = player.Name } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2PPGames))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2PPGames, InputSettings = new SetInputRequestDataSettings { Text = player.Games.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2PPWins))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2PPWins, InputSettings = new SetInputRequestDataSettings { Text = player.Wins.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2PPDefeats))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2PPDefeats, InputSettings = new SetInputRequestDataSettings { Text = (player.Games - player.Wins).ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2PPWinRate))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2PPWinRate, InputSettings = new SetInputRequestDataSettings { Text = player.Winrate.ToString() + " %" } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2PPSeasons))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2PPSeasons, InputSettings = new SetInputRequestDataSettings { Text = player.Seasons.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2Games))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2Games, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.Games.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2Wins))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2Wins, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.Wins.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2Defeats))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2Defeats, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.Defeats.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2WinRate))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2WinRate, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.Winrate.ToString() + " %" } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2Elo))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2Elo, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.Elo.ToString() } }
                        }
                    });
                }

                if (!string.IsNullOrEmpty(selectedScenePlayer2MaxElo))
                {
                    inputRequests.Add(new OBSInputRequest()
                    {
                        Op = (int)OBSOperand.Request,
                        Body = new SetInputRequestD
                        {
                            RequestId = Guid.NewGuid().ToString(),
                            RequestType = "SetInputSettings",
                            RequestData = new SetInputRequestData { InputName = selectedScenePlayer2MaxElo, InputSettings = new SetInputRequestDataSettings { Text = rankedPlayer2.MaxElo.ToString() } }
                        }
                    });
                }
            }

            // The league is written only when both a league is selected and a source is linked to
            // it.
            if (selectedLeague is not null && !string.IsNullOrEmpty(selectedSceneLeague))
            {
                inputRequests.Add(new OBSInputRequest()
                {
                    Op = (int)OBSOperand.Request,
                    Body = new SetInputRequestD
                    {
                        RequestId = Guid.NewGuid().ToString(),
                        RequestType = "SetInputSettings",
                        RequestData = new SetInputRequestData { InputName = selectedSceneLeague, InputSettings = new SetInputRequestDataSettings { Text = selectedLeague.Value.ToString() } }
                    }
                });
            }

            // Requests are sent sequentially on the one socket, each as a complete text message.
            foreach (var request in inputRequests)
            {
                byte[] buffer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(request));
                await ws.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Text, true, CancellationToken.None);
            }

            // The pause gives OBS time to receive the requests before the client starts the close
            // handshake.
            await Task.Delay(500);
            await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
        }

        /// <summary>
        /// Answers the Hello message with an Identify that echoes the offered RPC version. When the
        /// Hello carries an authentication block, the answer is derived from the stored password
        /// and the received salt and challenge; a Hello that deserializes to null gets no answer.
        /// </summary>
        private async Task ParseAuthMessage(string message, ClientWebSocket ws)
        {
            OBSAuthenticationRequest? authRequest = JsonSerializer.Deserialize<OBSAuthenticationRequest>(message);

            if (authRequest is null)
            {
                return;
            }

            OBSAuthenticationResponse response = new()
            {
                Op = (int)OBSOperand.Identify,
                Body = new AuthenticationResponseD
                {
                    RpcVersion = authRequest.Body.RpcVersion,
                    EventSubscriptions = (int)OBSEventSubscription.NotSet,
                }
            };

            // Two-step hash: first password + salt, then that base64 text + challenge. With
            // password "p", salt "s" and challenge "c", H1 is the base64 hash of "ps" and the sent
            // value is the base64 hash of H1 followed by "c".
            if (authRequest.Body.Authentication is not null)
            {
                string secret = obsSettings.Password + authRequest.Body.Authentication.Salt;
                string hash = HashEncode(secret);
                string authHash = hash + authRequest.Body.Authentication.Challenge;
                hash = HashEncode(authHash);
                response.Body.Authentication = hash;

            }

            // Sent on the same socket as a single text frame; OBS replies with Identified, which
            // the message handlers route onward.
            await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(response))), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// Returns the SHA-256 digest of the input's ASCII bytes as base64. A 32-byte digest always
        /// encodes to 44 characters ending in one '='.
        /// </summary>
        private string HashEncode(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(input)));
            }
        }

        /// <summary>
        /// Reads the stored field-to-source links, or creates and stores a default list with an
        /// empty source for each of the 25 fields. It then copies each entry into its
        /// selectedScene* field. First requires every field name to be present in the list, so
        /// renaming a field changes its key and breaks lookups in lists saved under the old name.
        /// </summary>
        private async Task LoadObsMatching()
        {
            if (await localStorage.ContainKeyAsync("obsSceneMatch"))
            {
                obsSceneMatch = await localStorage.GetItemAsync<List<OBSSceneMatch>>("obsSceneMatch");
            }
            else
            {
                // One entry per selectedScene* field, keyed by nameof so the key is exactly the
                // field's name.
                obsSceneMatch = [
                     new OBSSceneMatch { FieldName = nameof(selectedSceneLeague), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1Name), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2Name), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1PPGames), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1PPWins), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1PPDefeats), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1PPWinRate), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1PPSeasons), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2PPGames), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2PPWins), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2PPDefeats), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2PPWinRate), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2PPSeasons), OBSName = string.Empty },

                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1Games), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1Wins), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1Defeats), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1WinRate ), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1Elo), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer1MaxElo), OBSName = string.Empty },

                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2Games), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2Wins), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2Defeats), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2WinRate), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2Elo), OBSName = string.Empty },
                     new OBSSceneMatch { FieldName = nameof(selectedScenePlayer2MaxElo), OBSName = string.Empty },
                ];
                await localStorage.SetItemAsync("obsSceneMatch", obsSceneMatch);
            }

            // A null OBSName in stored data becomes an empty string, which counts as unlinked
            // everywhere else.
            selectedSceneLeague = obsSceneMatch.First(m => m.FieldName == nameof(selectedSceneLeague)).OBSName ?? string.Empty;

            selectedScenePlayer1Name = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Name)).OBSName ?? string.Empty;
            selectedScenePlayer2Name = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Name)).OBSName ?? string.Empty;

            selectedScenePlayer1PPGames = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPGames)).OBSName ?? string.Empty;
            selectedScenePlayer1PPWins = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPWins)).OBSName ?? string.Empty;
            selectedScenePlayer1PPDefeats = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPDefeats)).OBSName ?? string.Empty;
            selectedScenePlayer1PPWinRate = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPWinRate)).OBSName ?? string.Empty;
            selectedScenePlayer1PPSeasons = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPSeasons)).OBSName ?? string.Empty;

            selectedScenePlayer2PPGames = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPGames)).OBSName ?? string.Empty;
            selectedScenePlayer2PPWins = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPWins)).OBSName ?? string.Empty;
            selectedScenePlayer2PPDefeats = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPDefeats)).OBSName ?? string.Empty;
            selectedScenePlayer2PPWinRate = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPWinRate)).OBSName ?? string.Empty;
            selectedScenePlayer2PPSeasons = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPSeasons)).OBSName ?? string.Empty;

            selectedScenePlayer1Games = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Games)).OBSName ?? string.Empty;
            selectedScenePlayer1Wins = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Wins)).OBSName ?? string.Empty;
            selectedScenePlayer1Defeats = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Defeats)).OBSName ?? string.Empty;
            selectedScenePlayer1WinRate = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1WinRate)).OBSName ?? string.Empty;
            selectedScenePlayer1Elo = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Elo)).OBSName ?? string.Empty;
            selectedScenePlayer1MaxElo = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1MaxElo)).OBSName ?? string.Empty;

            selectedScenePlayer2Games = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Games)).OBSName ?? string.Empty;
            selectedScenePlayer2Wins = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Wins)).OBSName ?? string.Empty;
            selectedScenePlayer2Defeats = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Defeats)).OBSName ?? string.Empty;
            selectedScenePlayer2WinRate = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2WinRate)).OBSName ?? string.Empty;
            selectedScenePlayer2Elo = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Elo)).OBSName ?? string.Empty;
            selectedScenePlayer2MaxElo = obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2MaxElo)).OBSName ?? string.Empty;
        }

        /// <summary>
        /// Copies the current source choice of each field into its stored entry and writes the
        /// whole list back. Dropdown changes alone only update the fields, so until this runs a
        /// reload restores the previously saved links.
        /// </summary>
        private async Task SaveObsMatching()
        {
            obsSceneMatch.First(m => m.FieldName == nameof(selectedSceneLeague)).OBSName = selectedSceneLeague;

            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Name)).OBSName = selectedScenePlayer1Name;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Name)).OBSName = selectedScenePlayer2Name;

            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPGames)).OBSName = selectedScenePlayer1PPGames;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPWins)).OBSName = selectedScenePlayer1PPWins;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPDefeats)).OBSName = selectedScenePlayer1PPDefeats;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPWinRate)).OBSName = selectedScenePlayer1PPWinRate;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1PPSeasons)).OBSName = selectedScenePlayer1PPSeasons;

            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPGames)).OBSName = selectedScenePlayer2PPGames;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPWins)).OBSName = selectedScenePlayer2PPWins;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPDefeats)).OBSName = selectedScenePlayer2PPDefeats;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPWinRate)).OBSName = selectedScenePlayer2PPWinRate;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2PPSeasons)).OBSName = selectedScenePlayer2PPSeasons;

            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Games)).OBSName = selectedScenePlayer1Games;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Wins)).OBSName = selectedScenePlayer1Wins;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Defeats)).OBSName = selectedScenePlayer1Defeats;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1WinRate)).OBSName = selectedScenePlayer1WinRate;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1Elo)).OBSName = selectedScenePlayer1Elo;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer1MaxElo)).OBSName = selectedScenePlayer1MaxElo;

            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Games)).OBSName = selectedScenePlayer2Games;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Wins)).OBSName = selectedScenePlayer2Wins;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Defeats)).OBSName = selectedScenePlayer2Defeats;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2WinRate)).OBSName = selectedScenePlayer2WinRate;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2Elo)).OBSName = selectedScenePlayer2Elo;
            obsSceneMatch.First(m => m.FieldName == nameof(selectedScenePlayer2MaxElo)).OBSName = selectedScenePlayer2MaxElo;

            await localStorage.SetItemAsync("obsSceneMatch", obsSceneMatch);
        }

        /// <summary>
        /// Fetches the ranked numbers for player 1 after the selection changes. Only the rating
        /// entry with Type 3 is used. When there is none, the numbers are 0.
        /// </summary>
        private async Task GetPlayer1Data()
        {
            if (selectedPlayer1 is not null)
            {
                // The ranked lookup takes the same Aoe2id used for the dropdown option value.
                LandelinAoEPlayer player = await landeLinClient.GetPlayer(selectedPlayer1.Value);
                rankedPlayer1 = new RankedPlayer { Id = player.Id };
                var rating = player.Ratings.FirstOrDefault(r => r.Type == 3);
                if (rating is not null)
                {
                    rankedPlayer1.Games = rating.Games;
                    rankedPlayer1.Wins = rating.Wins;
                    rankedPlayer1.Defeats = rating.Losses;
                    rankedPlayer1.Winrate = rating.Pct;
                    rankedPlayer1.Elo = rating.Rating;
                    rankedPlayer1.MaxElo = rating.HighestRating;
                }
            }
        }

        /// <summary>
        /// Same steps as GetPlayer1Data for player 2. When selectedPlayer2 is null nothing is
        /// fetched and rankedPlayer2 keeps its old values, which the data rows hide because they
        /// check selectedPlayer2.HasValue.
        /// </summary>
        private async Task GetPlayer2Data()
        {
            if (selectedPlayer2 is not null)
            {
                LandelinAoEPlayer player = await landeLinClient.GetPlayer(selectedPlayer2.Value);
                rankedPlayer2 = new RankedPlayer { Id = player.Id };
                var rating = player.Ratings.FirstOrDefault(r => r.Type == 3);
                if (rating is not null)
                {
                    rankedPlayer2.Games = rating.Games;
                    rankedPlayer2.Wins = rating.Wins;
                    rankedPlayer2.Defeats = rating.Losses;
                    rankedPlayer2.Winrate = rating.Pct;
                    rankedPlayer2.Elo = rating.Rating;
                    rankedPlayer2.MaxElo = rating.HighestRating;
                }
            }
        }

        /// <summary>
        /// Holds one player's ranked numbers as read from the chosen rating entry; Defeats is taken
        /// from the entry's Losses, and Winrate is a double displayed and sent with a " %" suffix.
        /// </summary>
        private class RankedPlayer
        {
            public int Id { get; set; }
            public int Games { get; set; }
            public int Wins { get; set; }
            public int Defeats { get; set; }
            public double Winrate { get; set; }
            public int Elo { get; set; }
            public int MaxElo { get; set; }
        }
    }
}
