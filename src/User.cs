/*
 * Holds a player's profile as parsed from backend JSON and answers ownership and balance questions
 * about it. Me reads the user held by the Backend singleton on each access. Ownership checks
 * accept either an entry in the owned list or a built-in default item, so defaults count as owned
 * even when the lists are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class User {
	public static User Me {
		get {
			return MonoSingleton<Backend>.Instance.User;
		}
	}

	public static string RewardHash { get; set; }
	
	public int Id { get; set; }
	public string UniqueId { get; set; }
	public string DeviceId { get; set; }
	public string Username { get; set; }
	public string Country { get; set; }
	public string Region { get; set; }
	public string Token { get; set; }

	public string Version { get; set; }
	public string VersionResult { get; set; }
	
	public List<string> Friends { get; set; }
	public List<string> Skins { get; set; }
	public List<string> SkinVariants { get; set; }
	public List<BackendReward> Rewards { get; set; }
	public List<BackendBalance> Balances { get; set; }
	
	public DateTime Created { get; set; }
	public DateTime LastLogin { get; set; }
	
	public int SkillRating { get; set; }
	public int Crowns { get; set; }
	public int HiddenRating { get; set; }
	public int Experience { get; set; }
	public int NewsVersion { get; set; }
	public int AvailableNewsVersion { get; set; }

	public bool HasBattlePass { get; set; }
	public int PassTokens { get; set; }
	public BackendBattlePass BattlePass { get; set; }

	public int SecondsSinceCreated { get; set; }
	
	public string RewardID { get; set; }
		
	/// <summary>
	/// Kept out of JSON. Compares against whoever Me is at call time.
	/// </summary>
	[JsonIgnore] public bool IsPlayer => Id == Me.Id;

	public DateTime? creationDate = new DateTime?();

	/// <summary>
	/// Computes the creation time once, as now minus SecondsSinceCreated, and caches it; pass
	/// update to recompute. With 3600 seconds it is one hour before the first call.
	/// </summary>
	public DateTime GetCreationTime(bool update = false) {
		if(!this.creationDate.HasValue || update)
			this.creationDate = DateTime.UtcNow.AddSeconds(-this.SecondsSinceCreated);
		return this.creationDate.Value;
	}
	public override string ToString() {
		return "#" + this.Id + " (" + this.Username + ")";
	}
	/// <summary>
	/// An anonymous object with only these five fields, leaving out the token and device data.
	/// </summary>
	public object GetPublicObject() {
		return new {
			this.Id,
			this.Username,
			this.Country,
			this.Region,
			this.Version
		};
	}

	public List<string> Emotes { get; set; } = new List<string>();
	public List<string> Animations { get; set; } = new List<string>();
	public List<string> Footsteps { get; set; } = new List<string>();
	
	public List<int> FreePassRewards { get; set; } = new List<int>();
	public List<int> PremiumPassRewards { get; set; } = new List<int>();
	
	public bool HasAnySkin() {
		if(Skins != null && Skins.Count > 0)
			return true;
		
		return false;
	}	
	
	public bool HasAnyEmotes() {
		if(Emotes != null && Emotes.Count > 0)
			return true;
		
		return false;
	}
	
	public bool HasSkin(string skinID) {
		if(Skins != null && Skins.Contains(skinID))
			return true;

		// Skins whose shared tier is zero or below count as owned without being in the list.
		if(MonoSingleton<Shared>.Instance.sharedData.GetSharedSkin(skinID).tier <= 0)
			return true;
		
		return false;
	}

	public bool HasVariant(string skinID, string variantName, int variantID) {
		// Variant 0 is always owned. Other variants are matched by variantName.
		if(variantID == 0)
			return true;
		
		if(SkinVariants != null && SkinVariants.Contains(variantName))
			return true;
		
		return false;
	}

	public bool HasAnimation(string animationID) {
		if(Animations != null && Animations.Contains(animationID))
			return true;
		
		if(animationID == "animation1")
			return true;
		
		return false;
	}
		
	public bool HasFootstep(string footstepID) {
		if(Footsteps != null && Footsteps.Contains(footstepID))
			return true;
		
		if(footstepID == "footsteps_smoke")
			return true;
		
		return false;
	}

	public bool HasEmote(string emoteID) {
		if(Emotes != null && Emotes.Contains(emoteID))
			return true;
		
		if(emoteID == "emote_happy" || 
		   emoteID == "emote_cry" || 
		   emoteID == "emote_hi" || 
		   emoteID == "emote_haha" || 
		   emoteID == "emote_gg")
			return true;	
		
		return false;
	}

	public BackendBalance GetBalanceDef(string currencyName) {
		// Null when no balance has that name.
		return Balances.FirstOrDefault(balance => balance.Name == currencyName);
	}

	public int GetBalance(string currenyName) {
		BackendBalance balance = GetBalanceDef(currenyName);
		return balance.Amount;
	}
	
	/// <summary>
	/// Requests the profile for this user's Id and passes a newly parsed User to the callback,
	/// leaving this instance unchanged. On failure it logs a warning and passes null.
	/// </summary>
	public void FetchUserData(Action<User> callback) {
		MonoSingleton<Backend>.Instance.UserProfile(Id, req => {
			if(req.IsSuccess)
				callback(req.Response.ParseJson<User>());
			else {
				Debug.LogWarning("Null callback from fetchuserdata!");
				callback(null);
			}
		});
	}
}
