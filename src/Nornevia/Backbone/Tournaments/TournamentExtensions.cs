/*
 * Extension methods that turn tournament string properties and requirements into match settings.
 * Most per-match settings go through GetTournamentPropertyForPhaseRound, which falls back from a
 * round key to a phase key to a tournament-wide key, and callers then parse, clamp or split the
 * result. Region checks combine the SERVER_REGION requirement with the region saved in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Data.Types;
using Nornevia.Backbone.Operations;
using Nornevia.Backbone.Profiles;
using UnityEngine;

namespace Nornevia.Backbone.Tournaments
{
    public static class TournamentExtensions
    {
        /// <summary>
        /// Per-phase and per-round variants prefix these keys, as in
        /// phase2_round3_game_round_count.
        /// </summary>
        public static readonly string REQUIRED_VERSION = "required_version";
        public static readonly string SERVER_REGION = "server_region";
        public static readonly string OVERRIDE_LEVEL = "override_level";
        public static readonly string EXCLUDE_LEVEL = "exclude_level";
        public static readonly string FORCE_PREMIUM = "force_premium";
        public static readonly string GAME_ROUND_COUNT = "game_round_count";
        public static readonly string MAX_WAIT_TIME = "max_wait_time";
        public static readonly string OVERRIDE_MAX_QUALIFIED = "override_max_qualified";
        public static readonly string DISABLE_EMOTES = "disable_emotes"; 

        public static bool IsClientOnRequiredVersion(this BackboneClient client)
        {
            // True only when a required version is present and equals this build's
            // Application.version.
            return client.Game.CustomProperties.ContainsKey(REQUIRED_VERSION) &&
                   client.Game.CustomProperties[REQUIRED_VERSION] == Application.version;
        }

        /// <summary>
        /// The value must be exactly "1"; other text such as "true" leaves it off.
        /// </summary>
        public static bool IsForcedPremium(this Tournament tournament) => 
            tournament.CustomProperties != null && tournament.CustomProperties.Properties.ContainsKey(FORCE_PREMIUM) && 
            tournament.CustomProperties.Properties[FORCE_PREMIUM] == "1";
            
        public static bool IsPremium(this Tournament tournament) => 
            tournament.Type == TournamentType.Old_Premium || tournament.IsForcedPremium();
        
        /// <summary>
        /// Case-sensitive substring match on the requirement string, so "eu" matches "eu,us";
        /// tournaments without the requirement match no region.
        /// </summary>
        public static bool IsForRegion(this Tournament tournament, string region) =>
            tournament.Requirements.CustomRequirements.ContainsKey(SERVER_REGION) && 
            tournament.Requirements.CustomRequirements[SERVER_REGION].Contains(region);

        public static bool IsOverridingLevelIds(this Tournament tournament, TournamentMatch tournamentMatch) => 
            !string.IsNullOrEmpty(tournament.GetOverrideLevelIds(tournamentMatch));
        
        public static string GetOverrideLevelIds(this Tournament tournament, TournamentMatch tournamentMatch) => 
            tournament.GetTournamentPropertyForPhaseRound(OVERRIDE_LEVEL, tournamentMatch.PhaseId, tournamentMatch.RoundId);
        
        public static bool IsExcludingLevelIds(this Tournament tournament, TournamentMatch tournamentMatch) => 
            !string.IsNullOrEmpty(tournament.ExcludeLevelIds(tournamentMatch));
        
        public static string ExcludeLevelIds(this Tournament tournament, TournamentMatch tournamentMatch) => 
            tournament.GetTournamentPropertyForPhaseRound(EXCLUDE_LEVEL, tournamentMatch.PhaseId, tournamentMatch.RoundId);

        public static string GetRegionServer(this Tournament tournament)
        {
            if (!tournament.Requirements.CustomRequirements.ContainsKey(SERVER_REGION))
                return "EU";
            
            // Takes the first comma-separated region in upper case, so "eu,us" gives "EU".
            return tournament.Requirements.CustomRequirements[SERVER_REGION].Split(',')[0].ToUpper();
        }

        public static int GetMatchGameRoundCount(this Tournament tournament, TournamentMatch tournamentMatch)
        {
            int ret = 1;
            if (tournamentMatch != null)
            {
                string intString = tournament.GetTournamentPropertyForPhaseRound(GAME_ROUND_COUNT, tournamentMatch.PhaseId, tournamentMatch.RoundId);
                if (!string.IsNullOrEmpty(intString))
                {
                    // A failed parse leaves ret at 0, which the clamp raises to 1; "5" becomes 3,
                    // so results stay within 1 to 3.
                    Int32.TryParse(intString, out ret);
                    if (ret < 1)
                        ret = 1;
                    else if (ret > 3)
                        ret = 3;
                }
            }

            return ret;
        }

        public static string GetTournamentProperty(this Tournament tournament, string key)
        {
            // An empty value is returned as is; the phase lookups below treat it like a missing
            // key.
            return tournament.CustomProperties == null || !tournament.CustomProperties.Properties.ContainsKey(key) ? null : tournament.CustomProperties.Properties[key];
        }
        
        /// <summary>
        /// Tries phase{phaseId}_key, then the plain key if that is null or empty and
        /// checkTournamentSetting is true.
        /// </summary>
        public static string GetTournamentPropertyForPhase(this Tournament tournament, string key, int phaseId, bool checkTournamentSetting = true)
        {
            string phaseKey = $"phase{phaseId}_" + key;
            string ret = tournament.GetTournamentProperty(phaseKey);
            if (String.IsNullOrEmpty(ret) && checkTournamentSetting)
            {
                ret = tournament.GetTournamentProperty(key);
            }

            return ret;
        }
        
        /// <summary>
        /// With key max_wait_time, phase 1, round 2 this tries phase1_round2_max_wait_time, then
        /// phase1_max_wait_time, then max_wait_time.
        /// </summary>
        public static string GetTournamentPropertyForPhaseRound(this Tournament tournament, string key, int phaseId, int roundId, bool checkPhaseSetting = true)
        {
            string roundKey = $"phase{phaseId}_round{roundId}_" + key;
            string ret = tournament.GetTournamentProperty(roundKey);
            if (String.IsNullOrEmpty(ret) && checkPhaseSetting)
            {
                ret = tournament.GetTournamentPropertyForPhase(key, phaseId);
            }

            return ret;
        }

        public static IEnumerable<Tournament> GetRegionalTournamentList(this TournamentData data)
        {
            // The region is lowercased before IsForRegion's case-sensitive match, so requirements
            // must list regions in lowercase.
            string region = PlayerPrefs.GetString("PHOTON_REGION", "EU").ToLower();
            return data.TournamentList.Where(tournament => tournament.IsForRegion(region));
        }

        public static Tournament GetRegionalUpcomingTournament(this TournamentData data)
        {
            // Skips Empty and Finished tournaments and picks the earliest Time, or null when none
            // remain.
            return data.GetRegionalTournamentList().Where((tournament => tournament.Status != TournamentStatus.Empty && tournament.Status != TournamentStatus.Finished)).OrderBy(t => t.Time).FirstOrDefault();
        }

        public static int GetMaxQualifiedForMatch(this Tournament tournament, TournamentMatch match)
        {
            int ret;
            // The override applies only when PartySize exceeds 1 and the value parses, and is
            // raised to at least 1.
            if (tournament.PartySize > 1 && Int32.TryParse(tournament.GetTournamentPropertyForPhaseRound(OVERRIDE_MAX_QUALIFIED, match.PhaseId, match.RoundId), out ret))
            {
                return Mathf.Max(1, ret);
            }
            // Otherwise winning placements times party size: 2 winning placements with PartySize 3
            // give 6.
            return tournament.GetTournamentPhaseById(match.PhaseId).GetRoundById(match.RoundId).MatchPointDistribution.Count((TournamentRound.MatchPositionPoints placement) => placement.GrantsMatchWin) * tournament.PartySize;
        }
        
        public static int GeMapRoundTime(this Tournament tournament, TournamentMatch match)
        {
            TournamentRound round = tournament.GetTournamentPhaseById(match.PhaseId).GetRoundById(match.RoundId);
            // With MinGameLength 5, MaxGameCount 2 and MaxLength 10 this is 240; the round has no
            // slack, so 30 is removed giving 210, never below 30.
            int ret = (round.MinGameLength - 1) * 60;
            if (round.MaxLength == round.MinGameLength * round.MaxGameCount)
            {
                ret -= 30;
            }
            ret = Mathf.Max(30, ret);
            return ret;
        }

        public static TimeSpan GetMatchMaxWaitTime(this Tournament tournament, TournamentMatch match)
        {
            TournamentRound round = tournament.GetTournamentPhaseById(match.PhaseId).GetRoundById(match.RoundId);
            int ret = 20;
            // An override is read only for rounds with Id above 1 and is taken as seconds, at
            // least 3.
            if (round.Id > 1 && Int32.TryParse(tournament.GetTournamentPropertyForPhaseRound(MAX_WAIT_TIME, match.PhaseId, match.RoundId), out ret))
            {
                return TimeSpan.FromSeconds(Mathf.Max(3, ret));
            }
            // Otherwise the round's slack in minutes: MaxLength 12, MinGameLength 5, MaxGameCount
            // 2 gives 2, and no slack gives the 0.2 floor.
            return TimeSpan.FromMinutes(Mathf.Max(0.2f, round.MaxLength - round.MinGameLength * round.MaxGameCount));
        }
        
        public static int[] GetDisabledEmotes(this Tournament tournament, TournamentMatch match)
        {
            string property = tournament.GetTournamentPropertyForPhaseRound(DISABLE_EMOTES, match.PhaseId, match.RoundId);
            if (!string.IsNullOrEmpty(property))
            {
                // Unparsable entries become -1 and are dropped with other negatives, so "1,x,-2,4"
                // yields [1, 4].
                return property.Split(',').Select((string value) =>
                {
                    int ret;
                    return !Int32.TryParse(value, out ret) ? -1 : ret;
                }).Where((int value) => value >= 0).ToArray();
            }
            return Array.Empty<int>();
        }
    }
}
