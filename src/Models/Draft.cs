/*
 * Maps a draft JSON object, by its camelCase keys, to a title, a draft id, an ongoing flag and the
 * host and guest names.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models;

public class Draft
{
	[JsonPropertyName("title")]
	public string Title { get; set; }

	[JsonPropertyName("draftId")]
	public string DraftId { get; set; }

	[JsonPropertyName("ongoing")]
	public bool Ongoing { get; set; }

	[JsonPropertyName("nameHost")]
	public string NameHost { get; set; }

	[JsonPropertyName("nameGuest")]
	public string NameGuest { get; set; }
}
