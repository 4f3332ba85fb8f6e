/*
 * Contract for building participants from JSON records, then filling those participants with AoE
 * data in an asynchronous step that takes and returns the list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Interfaces;

public interface IParticipantService
{
    List<Participant> InitializeParticpants(List<JsonParticipant> jsonParticpants);
    Task<List<Participant>> GetAoEDataAsync(List<Participant> participants);
}
