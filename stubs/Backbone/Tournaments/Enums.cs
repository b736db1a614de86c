// Stand-in for the Backbone SDK's tournament enums: every name the game's files use. The in-memory service
// (BackboneServer) sets only these: tournaments Pending, Active (sign-up open), RUNNING, Finished, Canceled; users
// Enrolled, ACTIVE (playing), PartyNotFull, Withdrawn, Finished, party members PartySignUpConfirmed; matches Waiting,
// Playing (from its first game until it is decided), Finished. The screens name some of these states in another vocabulary: those names, last in each enum,
// share the value of the state they name (no switch in the game holds two of one value).
namespace Nornevia.Backbone.Tournaments
{
    public enum TournamentStatus
    {
        Pending, Active, MyTurn, RUNNING, InProcess, Finished, Canceled, Empty,
        SignUp = Active, NotStarted = Active, Scheduled = Pending, FINISHED = Finished, Ended = Finished,
        Failed = Canceled
    }

    public enum TournamentUserStatus
    {
        Uninvited, Invited, NotInvited, NotSignedUp, Enrolling, Registering, Entering, Enrolled,
        PartySignUpConfirmed, PartyNotFull, ACTIVE, Finished, Withdrawn, SigningOut, EnrollmentFailed,
        RegistrationFailed, EnteringFailed, SigningOutFailed, Removed,
        SignedUp = Enrolled, SignedOut = Withdrawn
    }

    public enum TournamentMatchStatus
    {
        TBD, Registration, RegistrationStarting, CREATED, Waiting, QUEUEING, SEARCHING, PAIRING_COMPLETED,
        CheckedIn, Starting, Playing, Equalized, AwaitingResult, PlayingStopped,
        AwaitingConfirmation, RETRY, ERROR, WEBERRORSTRIKE, Finished, WALKOVER_OCCURED,
        Concluded, Canceled,
        STARTED = Waiting, PROGRESSING = Playing, FINISHED = Finished, MATCH_FINISHED = Finished, Scheduled = Waiting, HeadToHead = Playing, Done = Finished
    }

    public enum TournamentPhaseType
    {
        Arena, SingleEliminationBracket, KNOCKOUT, DoubleEliminationBracket,
        TripleEliminationBracket, HeadToHeadBattle, RoundRobinGroups, ROUND_ROBIN_KNOCKOUT, Swiss, SwissBreak,
        ARENA = Arena, ROUND_ROBIN = RoundRobinGroups, Elimination = SingleEliminationBracket, DoubleElimination = DoubleEliminationBracket
    }

    public enum TournamentHubStatus
    {
        REGISTRATION_FILLING, REGISTRATION_FULL, REGISTRATION_CLOSED, ResultsUsers,
        FirstRoundSeeding, Start, TOURNAMENT_READY, TOURNAMENT_STARTING, TOURNAMENT_STARTED, TOURNAMENT_IN_PROGRESS,
        TOURNAMENT_IN_PROGRESS_PHASE_ENDING, MATCH_LOADED, MATCH_PAIRING_TIME_EXHAUSTED, MATCH_IN_PROGRESS, MATCH_READY,
        KICKED_OUT, TOURNAMENT_FINISHED, TOURNAMENT_DESTRUCTING, TOURNAMENT_DESTRUCTED,
        CheckInStart = REGISTRATION_FILLING, Seeding = REGISTRATION_FULL, SeedingEnd = REGISTRATION_CLOSED
    }

    public enum TournamentHubMatchStatus
    {
        MATCH_NOT_READY, MATCH_SERVER_CONNECTING, MATCH_CONNECTING, MATCH_FILLING, MATCH_SEARCHING, MATCH_PREPARED,
        MATCH_LOADING, MATCH_INITIALIZING, MATCH_READY, MATCH_COMPLETED
    }

    public enum TournamentType { Standard, Old_Premium }

    public enum TournamentCreatePartyCodeStatus { Success, Failed }

    public enum TournamentRemoveUserStatus { Success, NotLeader, NotYetOpen, UnknownEntry }

    public enum TournamentCreatePartyInviteStatus { Succeeded, InvalidParameters, Failed }

    public enum TournamentAcceptPartyStatus
    {
        Failed, Succeeded, Expired, NotFound, MalformedInvite, PartyFull, RegistrationClosed, NotSignedUp
    }

    public enum TournamentItemType { Currency, Item, ExternalCurrency, ExternalItem }
}
