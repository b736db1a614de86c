// Stand-in for the Backbone SDK's operation results: what a request to the service answers.
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Tournaments;

namespace Nornevia.Backbone.Operations
{
    public class OperationResult
    {
        public OperationResult(string errorMessage) { ErrorMessage = errorMessage; }

        public bool HasError => ErrorMessage != null;
        public string ErrorMessage { get; }
    }

    public class PartyCodeResult
    {
        public TournamentCreatePartyCodeStatus Status { get; internal set; }
        public string PartyCode { get; internal set; }
    }

    public class PartyInviteResult : OperationResult
    {
        public PartyInviteResult(TournamentCreatePartyInviteStatus status, string errorMessage) : base(errorMessage) { Status = status; }

        public TournamentCreatePartyInviteStatus Status { get; }
    }

    // One page (1-based) of a list.
    public class PaginatedResult<T> : OperationResult
    {
        internal PaginatedResult(IList<T> all, int perPage, int page, string errorMessage) : base(errorMessage)
        {
            MaxResultsPerPage = perPage;
            TotalResultCount = all.Count;
            Items = all.Skip((page - 1) * perPage).Take(perPage).ToList();
        }

        protected List<T> Items { get; }
        public int MaxResultsPerPage { get; }
        public int TotalResultCount { get; }
    }
}
