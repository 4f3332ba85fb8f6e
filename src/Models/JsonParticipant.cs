/*
 * Participant with required Id, Name and League and an optional Alias list.
 */
namespace Landelin.Dashboard.Models;

public class JsonParticipant
{
    public required int Id { get; set; }
	public required string Name { get; set; }
    public required string League { get; set; }
    public List<string> Alias { get; set; }
}
